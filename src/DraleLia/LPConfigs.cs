/*
 * Stores LPConfig entries in an ArrayList, with a typed index accessor and lookup by name.
 * readConfigsFromProjectXML empties the list and rebuilds it from the "Config" children of a
 * "Configs" node, filling in flags and generated names. It returns 0 on success and 3080 when an
 * exception occurs.
 */
using System;
using System.Collections;
using System.Xml;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using PelteLin.NET;


namespace DraleLia
{
	/// <summary>
	/// collection of config objects
	/// </summary>
	public class LPConfigs : System.Collections.ArrayList
	{
		private static log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType); 
		/// <summary>
		/// indexed default property - returns Config class
		/// </summary>
		new public LPConfig this[int index]
		{
			get
			{
				// The "as" cast yields null for any entry that is not an LPConfig, since the
				// inherited Add accepts any object.
				return base[index] as LPConfig;
			}
			set
			{
				base[index] = value;
			}
		}

		/// <summary>
		/// indexed by key property - returns Config class
		/// </summary>
		public LPConfig this[string confname]
		{
			get
			{
				// Linear scan with case-sensitive equality; the first entry with that name wins,
				// and the result is null when nothing matches.
				for ( int i=0; i<this.Count; i++ )
				{
					LPConfig aConf = this[i];
					if ( aConf.Configname == confname)
					{
						return aConf;
					}
				}
				return null;
			}
			set
			{
				// Replaces every entry with that name. When no entry matches, nothing is added.
				for ( int i=0; i<this.Count; i++ )
				{
					if ( this[i].Configname == confname ) 
					{
						this[i] = value;
					}
				}
			}
		}

		/// <summary>
		/// read configs from ProjectXML
		/// </summary>
		/// <param name="basenode"></param>
		/// <returns>retcode</returns>
		public int readConfigsFromProjectXML(XmlNode basenode)
		{
			int iRes = 0;
			try
			{
				// Clearing happens first, so after a caught exception the list may hold only the
				// entries read before the failure.
				this.Clear();
				XmlNode nConfigs = basenode.SelectSingleNode("Configs");
				if (nConfigs != null)
				{
					if (nConfigs.ChildNodes != null)
					{
						int iConfCounter = 0;
						foreach( XmlNode nConfig in nConfigs.ChildNodes)
						{
							if (nConfig.Name == "Config")
							{
								// Only "Config" elements advance the counter. For example, the
								// second Config element without a name becomes "Config2", however
								// many other nodes come before it.
								iConfCounter++;
								string sConfInhalt  = nConfig.InnerText;
								string sConfName    = "";
								// A missing visible attribute leaves the entry invisible, unlike
								// the true default of a new LPConfig.
								bool   bConfVisible = false;
								bool   bConfSystem  = false;
								int    iConfTag		= 0;
								if (nConfig.Attributes != null)
								{
									foreach( XmlAttribute myAttr in nConfig.Attributes)
									{
										if (myAttr.Name == "name")
										{
											sConfName = myAttr.InnerText;
										}
										if (myAttr.Name == "visible")
										{
											// Visible unless the text counts as a "no" for
											// SWUtil.isStrNo. System is set only when the text
											// counts as a "yes".
											bConfVisible = !SWUtil.isStrNo(myAttr.InnerText);
										}
										if (myAttr.Name == "system")
										{
											bConfSystem = SWUtil.isStrYes(myAttr.InnerText);
										}
										if (myAttr.Name == "tag")
										{
											iConfTag = SWUtil.strToIntDef(myAttr.InnerText, 0);
										}
									}
								}
		
								if (sConfName == "")  // use counter if empty
								{
									// Names are not checked for duplicates, so both entries are
									// added and the string indexer returns the first.
									sConfName	= "Config"+iConfCounter;
								}

								LPConfig aConf = new LPConfig(this);
								aConf.Configname = sConfName;
								aConf.Configvalue = sConfInhalt;
								aConf.isVisible  = bConfVisible;
								aConf.IsSystem   = bConfSystem;
								aConf.Tag        = iConfTag;
								this.Add(aConf);
							}
							else
							{
								log.Warn("unexpected node "+nConfig.Name+" in Configs will be ignored.");
							}

						}
					}
					else
					{
						log.Debug("No config nodes in Configs");
					}
				} // no Configs found
				else
				{
					log.Debug("No Configs to read");
				}
			}
			catch (Exception ex)
			{
				log.Error("Error reading Configs", ex);
				// The only error code produced here. A missing Configs node or missing children
				// still returns 0.
				iRes = 3080;
			}
			return iRes;
		}
	}
}
