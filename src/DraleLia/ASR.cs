/*
 * Builds a reply as a list of token/value pairs plus a return code, message and ack number, writes
 * it as an XML string, and wraps that string with a random prefix and a ticket before coding it
 * with the RPW value. Callers fill the list through setParam and then call packResult. packResult
 * calls buildXML, which has each ASRR fill one Rs element. Each failure along this path is logged
 * and produces an empty string instead of an exception.
 */
namespace DraleLia{
	using System;
	using System.Collections;
	using System.Text;
	using System.Xml;
	using System.Security.Cryptography;

    using BrimeVik;
	using log4net;
	using PelteLin.NET;
    using System.Web;
    using System.Web.UI;
	
	/// <summary>
	/// Summary description for ASR.
	/// </summary>
	public class ASRR{
        private static ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		#region members
		
		private ASRRs collection = null;
        private string sToken = "";
        public string Token
        {
            get { return sToken; }
            set { sToken = value; }
        }

        private string sValueString = "";
        public string ValueString
        {
            get { return sValueString; }
            set { sValueString = value; }
        }
		
		#endregion members

		#region constructors
		public ASRR(){
		}
		
		public ASRR(ASRRs coll){
			collection = coll;
		}
		#endregion constructors

		/// <summary>
		/// Writes the token into the Tk attribute and the value as the element text. Returns 0 on
		/// success, 3999 when item is null, and 3998 when filling throws; the exception is logged,
		/// not rethrown.
		/// </summary>
		public int fillElement(XmlElement item){
			int res = 0;
			try {
				if (item != null){
					item.SetAttribute("Tk", this.Token);
					item.InnerText = this.ValueString;
				} else {
					log.Error("Empty XML element to fill!");
					res=3999;
				}
			} catch(Exception e) {
				log.Error("Error filling element for ASReq-Result",e);
				if (res==0) res=3998;
			}
			return res;
		}


		/// <summary>
		/// Logs at Debug level, so the pair appears only when debug output is enabled for this
		/// logger.
		/// </summary>
		public void logMe(){
			log.Debug("Token '"+this.Token+"': '"+this.ValueString+"'");
		}


	}

	/// <summary>
	/// Summary description for ASR.
	/// </summary>
	public class ASRRs : ArrayList{
        private static ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		#region members
		/// <summary>
		/// Starts at 3998, the same code fillElement reports on failure, until a caller sets it.
		/// </summary>
		private int iReturncode = 3998;
        public int Returncode
        {
            get { return iReturncode; }
            set { iReturncode = value; }
        }

        private string sMessage = "";
        public string Message
        {
            get { return sMessage; }
            set { sMessage = value; }
        }

        private int iAck = -1;
        public int Ack
        {
            get { return iAck; }
            set { iAck = value; }
        }

        private string sRPW = "";
        public string RPW
        {
            get { return sRPW; }
            set { sRPW = value; }
        }
		/// <summary>
		/// Set only by the two-argument constructor. The parameterless one leaves it at 0, so
		/// packResult falls to its default case and returns an empty string.
		/// </summary>
		private int controlType;
        #endregion members

		#region constructors
		public ASRRs(){
		}

		public ASRRs(int ctype, string rpw){
			this.controlType = ctype;
			this.RPW = rpw;
		}

        #endregion constructors

		public ASRR this[int index]
        {
			get
			{
				return base[index] as ASRR;
			}
			set
			{
				base[index] = value;
			}
		}



        /// <summary>
        /// get ASRR by Tag
        /// </summary>        
        public ASRR this[string token]
        {
            // Scans the list in order and returns the first entry whose Token equals the argument,
            // or null if none matches.
            get
            {
                ASRR res;
                for (int i = 0; i < this.Count; i++)
                {
                    res = this[i]; 
                    if (res.Token == token)
                        return res;
                }
                return null;
            }
            // Replaces every entry with a matching token, not just the first. If none matches,
            // nothing is added, unlike setParam.
            set
            {
                for (int i = 0; i < this.Count; i++)
                {
                    if (this[i].Token == token)
                        this[i] = value;
                }
            }
        }



        /// <summary>
        /// Produces an ASRRs root holding a Def element (RetCode, RetMsg, Ack) and a Pars element
        /// with one Rs child per entry, in list order. For example, a single entry with token A and
        /// value 1 becomes an Rs element with Tk set to A and text 1. On any exception it logs and
        /// returns an empty string.
        /// </summary>
        public string buildXML(){
			string res="";
			try {
				System.Xml.XmlDocument xmlDoc = new XmlDocument();
				XmlDeclaration declaration = xmlDoc.CreateXmlDeclaration("1.0", null, null);
				declaration.Encoding="UTF-8";
				declaration.Standalone="yes";
				xmlDoc.AppendChild(declaration);

				XmlElement Node = xmlDoc.CreateElement("ASRRs");
				xmlDoc.AppendChild(Node);

				XmlElement def = xmlDoc.CreateElement("Def");
				XmlElement rc = xmlDoc.CreateElement("RetCode");
				rc.InnerText = Convert.ToString(this.Returncode);
				XmlElement rm = xmlDoc.CreateElement("RetMsg");
				rm.InnerText = this.Message;
				XmlElement ack = xmlDoc.CreateElement("Ack");
				ack.InnerText = Convert.ToString(this.Ack);
				XmlElement pars = xmlDoc.CreateElement("Pars");
				def.AppendChild(rc);
				def.AppendChild(rm);
				def.AppendChild(ack);
				Node.AppendChild(def);
				Node.AppendChild(pars);
				for (int i = 0;i<this.Count;i++){
					XmlElement rs = xmlDoc.CreateElement("Rs");
					this[i].fillElement(rs);
					pars.AppendChild(rs);
				}
				res = xmlDoc.OuterXml;
			} catch (Exception e) {
                log.Error("Error building ASReq Result", e);
				res="";
			}
			return res;
		}


		public void logMe(){
			log.Debug("ASReq Result:");
			log.Debug("Returncode="+this.Returncode);
			log.Debug("Message="+this.Message);
			log.Debug("Ack="+this.Ack);
			for (int i = 0;i<this.Count;i++){
				this[i].logMe();
			}
			log.Debug("-----------------------");
		}

		/// <summary>
		/// Draws one random byte per character, reduces it modulo 254 to the range 0..253, and
		/// appends the char with that code, so a length of 14 gives 14 chars before the optional
		/// LPUtils.convertToBase64 step.
		/// </summary>
		private string getRandomString(int length, bool convertBase64) {
			StringBuilder sb = new StringBuilder();
			using (RNGCryptoServiceProvider rnd = new RNGCryptoServiceProvider()) {
				byte[] buffer = new byte[1];
				for (int i=0; i < length;i++){
					rnd.GetBytes(buffer);
					sb.Append(Convert.ToChar(Convert.ToByte(buffer[0] % 254)).ToString());
				}
			}
			String res = sb.ToString();
			if (convertBase64) res = LPUtils.convertToBase64(res); 
			return res;
		}


		/// <summary>
		/// For a current year Y, moves the local time back by Y + 54 hours and forward by Y + 3
		/// minutes, then formats the result after conversion to UTC.
		/// </summary>
		private string getTicket() {
			DateTime hlper = System.DateTime.Now;
					DateTime h1 = DateTime.Now;
			hlper = hlper.AddHours(0-h1.Year-54);
			hlper = hlper.AddMinutes(System.DateTime.Now.Year+3);
            return String.Format("{0:yyyy-MM-ddTHH:mm:sszzz}", hlper.ToUniversalTime());
		}


		/// <summary>
		/// Only control type 101 is handled. The ticket is coded with a key that is itself RPW
		/// coded through LPUtils.codeStringForMac. Then the random prefix, the coded ticket and the
		/// XML are joined with two different separators and coded again with RPW. Any other type
		/// throws inside the try, so the result is a logged error and an empty string.
		/// </summary>
		public string packResult(){
			string res = "";
			try {
				string data = this.buildXML();
				string rnd = this.getRandomString(14,true);

                string ticket = getTicket();
				switch(this.controlType){
					case 101: // Control-Type 1 = ASReq, 1 is padded to 001
						ticket = LPUtils.codeStringForMac(ticket,LPUtils.codeStringForMac(this.RPW,"SECRET_KEY_PLACEHOLDER"));
                        res = LPUtils.codeStringForMac(rnd + "***##+" + ticket + "**##**" + data, this.RPW);
						break;
					default:
						throw new Exception("Unknown control type "+this.controlType);
				}
			} catch (Exception e) {
                log.Error("Packing result failed", e);
				res = "";
			}

			return res;
		}

		/// <summary>
		/// Returns an empty string both when the token is missing (a warning is logged) and when
		/// its value is empty, so the result alone cannot tell these apart.
		/// </summary>
		public string getParam(string theToken){
			ASRR req = this[theToken];
			if (req != null) {
				return req.ValueString;
			} else {
                log.Warn("Req Return param " + theToken + " not found.");
                return "";
			}
		}

		/// <summary>
		/// Updates the first entry with this token, or appends a new entry linked to this
		/// collection. Calling it twice with the same token keeps a single entry, so buildXML emits
		/// one Rs for it.
		/// </summary>
		public void setParam(string theToken, string theValue){
			ASRR req = this[theToken];
			if (req == null) {
				req = new ASRR(this);
				req.Token = theToken;
				this.Add(req);
			}
			req.ValueString = theValue;
		}
	}

}
