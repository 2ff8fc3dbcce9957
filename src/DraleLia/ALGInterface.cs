/*
 * Loads client keys from an XML file into a list and reports them back as one string.
 * ALGkeys.readFromXML reads every ActKey element through ALGkey.readFromNodeList, which copies
 * ModuleID, Modulename, TheKey and KeyType and falls back to empty text or 0 for an absent child.
 * Only keys that parse with code 0 are kept. getAndProtocollAllKeys joins the keys with their
 * module IDs and hands each to the DataWorker, and returnAndProtocollAnswerKeys wraps this and
 * also sets UsedInstcodeType on the request.
 */
using System;
using System.Xml;
using System.Collections;
using System.Reflection;
using PelteLin.NET;

namespace DraleLia
{
	///<summary>represents one ALG clientkey</summary>
	public class ALGkey
	{
        private static log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Defaults to 0, the same value readFromNodeList uses when the KeyType node is missing or
        /// not numeric.
        /// </summary>
        private int iKeyType = 0;
        public string Modulename{
			get {return sModulename;}
			set {sModulename = value;}
		}
        public string ModuleID{
			get {return sModuleID;}
			set{ sModuleID = value;}
		}
        public string TheKey{
			get{return sTheKey;}
			set{sTheKey = value;}
		}
        public int KeyType
        {
            get { return iKeyType; }
            set { iKeyType = value; }
        }

        private string sModuleID = "";
		private string sModulename = "";
		private string sTheKey = "";

		///<summary>ctor</summary>
		public ALGkey()
		{
		}


		///<summary>read ALG keys from xml-file</summary>
		///<remarks>Because ALG was made for the ALM i have kept the kind of implementation that maybe better
		/// would have been worked differently. Anyway it works.</remarks>
		public int readFromNodeList(XmlNode item)
		{
            int result = 0;
            try
            {
                XmlNode data;

                data = item.SelectSingleNode("ModuleID");
                if (data != null)
                {
                    ModuleID = data.InnerText;
                }
                else
                {
                    ModuleID = "";
                }

                data = item.SelectSingleNode("Modulename");
                if (data != null)
                {
                        Modulename = data.InnerText;
                }
                else
                {
                    Modulename = "";
                }
                
                data = item.SelectSingleNode("TheKey");
                if (data != null)
                {
                    TheKey = data.InnerText;
                }
                else
                {
                    TheKey = "";
                }

                data = item.SelectSingleNode("KeyType"); // "Keytype" lower case t -> also error
                if (data != null)
                {
                    try
                    {
                        // Convert.ToInt16 throws on text such as "abc" and on values above 32767,
                        // so both cases end in the catch with KeyType 0; "7" gives 7.
                        KeyType = Convert.ToInt16(data.InnerText);
                    }
                    catch
                    {
                        KeyType = 0;
                        log.Error("KeyType is no number. Setting to KEYTYPE_STANDARD...");
                    }
                }
                else
                {
                    KeyType = 0;
                }


                // result is still 0 here, so checkData always runs and its return value becomes
                // this method's result.
                if (result == 0)
                    result = checkData();
            }
            catch(Exception ex)
            {
            	log.Error("readFromNodeList in config failed", ex);
                // Any exception while reading, such as a null item, becomes code 3002 for the
                // caller.
                result = 3002;
            }
			return result;
		}

		///<summary>content of this object will be checked ;-)</summary>
		private int checkData()
		{
			// Returns 0 in all cases, so a node that gets this far is accepted.
			int result = 0;
			return result;
		}

		///<summary>log content of this object (debug)</summary>
		public void logMe(int idx)
		{
			log.Debug("algalgalgalg  content of ALGkey "+idx+":");
			log.Debug("  ModuleID     = " + ModuleID);
			log.Debug("  Modulename   = " + Modulename);
			log.Debug("  TheKey       = " + TheKey);
            log.Debug("  KeyType      = " + KeyType);
		}
	}

	///<summary>Represents a collection of ALG keys</summary>
	public class ALGkeys:ArrayList
	{
        private static log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		///<summary>reads all ALG keys from an XML file</summary>
		public int readFromXML(string filename)
		{
			int result=0;
			try
			{
				XmlDocument doc = new XmlDocument();
				if(doc!=null)
				{
					// The list is emptied before Load, so a file that fails to load leaves the
					// collection empty.
					this.Clear();
					doc.Load(filename);
                    log.Debug("ALGkeys-file '" + filename + "' successfully opened...");
					XmlNodeList nodes = doc.GetElementsByTagName("ActKey");


					if(nodes.Count != 0){
                        log.Debug("Reading "+nodes.Count+" ActKeys...");
						for(int i=0; i<nodes.Count; i++)
						{
							ALGkey item = new ALGkey();
							int parseRes = item.readFromNodeList(nodes.Item(i));
							// A failing key is skipped and its code kept; with several failures
							// the last code wins, and the loop goes on.
							if(parseRes!=0)
							{
                                log.Warn("Reading of ALGkey failed with "+parseRes+"");
								result = parseRes;
							}
							else
							{
								this.Add(item);
							}
						}
                        // 3017 is set only when no failure code was recorded; two nodes that both
                        // fail return their own code, not 3017.
                        if (result == 0 && Count == 0)
                            result = 3017; // no licences available
					}
					else result = 3017;
				}
				else result = 3016;
			}
			catch(Exception ex)
			{
				log.Error("Error in readFromXML", ex);
				result = 3002;
			}
			return result;
		}


        public int returnAndProtocollAnswerKeys(PelteLin.NET.SJDBProperty dbp, DataWorker dw, int usedInstcodeType, ref string keys)
        {
            log.Debug("Protocolling answer keys...");

            int result=0;
            // Resetting keys means the string holds only this collection's entries.
            keys = "";
            try
            {
                // modulekeys
                result = getAndProtocollAllKeys(dbp, dw, ref keys);

                // This is set even when getAndProtocollAllKeys reported 3999, since that method
                // catches its own errors.
                dw.req.getFieldByName("UsedInstcodeType").AsInteger = usedInstcodeType;
            }
            catch (Exception e)
            {
                log.Error("Protocolling answer keys failed", e);
                result = 3999;
            }
            return result;
        }

        public int getAndProtocollAllKeys(SJDBProperty dbp, DataWorker dw, ref string keys)
        {
            int result = 0;

            try
            {
                foreach (ALGkey key in this)
                {
                    // The separator goes only between entries, so key A with module M1 and key B
                    // with M2 give "A;M1;B;M2".
                    if (!keys.Equals(""))
                        keys = keys + ";";
                    keys = keys + key.TheKey + ";" + key.ModuleID;
                    // If an exception stops the loop, keys and the DataWorker hold only the
                    // entries before it.
                    dw.addUnacknowledgedAnswerKey(key.TheKey, key.KeyType);
                }
            }
            catch (Exception ex)
            {
                log.Error("getAndProtocollAllKeys() failed.", ex);
                result = 3999;
            }

            return result;
        }


        public void logAll()
        {
            log.Debug("ALGALGALG All "+Convert.ToString(Count)+" ALGkeys:");
            int idx=0;
            foreach(ALGkey key in this)
            {
                key.logMe(idx++);
            }
        }
	}
}
