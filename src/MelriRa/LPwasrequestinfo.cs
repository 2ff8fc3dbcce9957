/*
 * Loads one request record from a SqlDataReader and renders it as an XML infobox file for the web
 * frontend. The constructor copies seventeen columns of the first row, by position, into string
 * fields and closes the reader. WriteXMLFile writes a table of localized label and value rows into
 * a file named R plus the request id. It skips any row whose label appears in the logged-in user's
 * DisplayFieldsWASRequest. It returns the path relative to pagecontent, or an empty string when
 * every row was skipped.
 */
using System;
using System.IO;
using System.Net;
using MKLanguageCollection;

using System.Data.SqlClient;

namespace MelriRa
{
	/// <summary>
	/// Summary description for LPwasrequestinfo.
	/// </summary>
	public class LPWASRequestInfo
	{
		/// <summary>
		/// Each field keeps the text form of one column and stays empty when that column was DBNull
		/// or the reader returned no rows.
		/// </summary>
		private string sIdWASRequest = "";
		private string sProjectname = "";
		private string sLicenceId = "";
		private string sEmail = "";
		private string sTheKey = "";
		private string sLPVersion = "";
		private string sCustomername = "";
		private string sOEMName = "";
		private string sRunNo = "";
		private string sModuleId = "";
		private string sIPAddress = "";
		private string sRequestTime = "";
		private string sRequestType = "";
		private string sResult = "";
		private string sFileDate = "";
		private string sFileVersion = "";
		private string sHistoryResult = "";
		/// <summary>
		/// Column order and types are fixed by position: id, project, licence id, email, key,
		/// version, customer, OEM name, run number, module, IP, request time, request type, result,
		/// file date, file version and history result. A query that differs from this order makes
		/// the typed getters throw or store the wrong values.
		/// </summary>
		public LPWASRequestInfo(SqlDataReader reader)
		{
			// Pre-incrementing from -1 makes the first column index 0.
			int i = -1;
			if (!reader.IsClosed && reader.HasRows)
			{
				// Only one row is consumed; HasRows already guarantees that this Read has a row to
				// land on.
				reader.Read(); 
				if (!reader.IsDBNull(++i))
				{
					sIdWASRequest = reader.GetInt32(i).ToString();
				}
				if (!reader.IsDBNull(++i))
				{
					sProjectname = reader.GetString(i);
				}
				if (!reader.IsDBNull(++i))
				{
					sLicenceId = reader.GetString(i);
				}
				if (!reader.IsDBNull(++i))
				{
					sEmail = reader.GetString(i);
				}
				if (!reader.IsDBNull(++i))
				{
					sTheKey = reader.GetString(i);
				}
				if (!reader.IsDBNull(++i))
				{
					sLPVersion = reader.GetString(i);
				}
				if (!reader.IsDBNull(++i))
				{
					sCustomername = reader.GetString(i);
				}
				if (!reader.IsDBNull(++i))
				{
					sOEMName = reader.GetString(i);
				}
				if (!reader.IsDBNull(++i))
				{
					sRunNo = reader.GetInt32(i).ToString();
				}
				if (!reader.IsDBNull(++i))
				{
					sModuleId = reader.GetString(i);
				}
				if (!reader.IsDBNull(++i))
				{
					sIPAddress = reader.GetString(i);
				}
				if (!reader.IsDBNull(++i))
				{
					// Dates become text through DateTime.ToString() in the current culture, so the
					// text that DataManipulation.DateTime.DB2DisplayValue later receives depends
					// on the culture in effect here.
					sRequestTime = reader.GetDateTime(i).ToString();
				}
				if (!reader.IsDBNull(++i))
				{
					sRequestType = reader.GetInt32(i).ToString();
				}
				if (!reader.IsDBNull(++i))
				{
					sResult = reader.GetInt32(i).ToString();
				}
				if (!reader.IsDBNull(++i))
				{
					sFileDate = reader.GetDateTime(i).ToString();
				}
				if (!reader.IsDBNull(++i))
				{
					sFileVersion = reader.GetInt32(i).ToString();
				}
				if (!reader.IsDBNull(++i))
				{
					// The history result is read last and is used only as the second argument to
					// RequestResult.DB2DisplayValue.
					sHistoryResult = reader.GetInt32(i).ToString();
				}
			}
			reader.Close();
		}
		/// <summary>
		/// Builds the request infobox file; the fields must already be filled by the constructor,
		/// and path must end with a separator and contain "pagecontent".
		/// </summary>
		public string WriteXMLFile(DraleLiaFrontend lpwebfrontend, string path)
		{
			string sPath;
			int iWritten = 0;

			// For path D:\site\pagecontent\cache\ and id 305, the file is
			// D:\site\pagecontent\cache\R305.xml and the method returns
			// pagecontent/cache/R305.xml. If the marker is missing, Substring throws before the
			// file is opened.
			path = path + "R" + sIdWASRequest + ".xml";
            
			// erstelle relativen Pfad
			sPath = path.Substring(path.IndexOf("pagecontent")).Replace('\\', '/');

			// Erstellt den Dateistream.
			StreamWriter sw = new StreamWriter(path, false);
            
			// Schreibt den Kram.
			sw.WriteLine("<?xml version='1.0' encoding='utf-8' ?>");
			// The markup mirrors the activation infobox: a wrapper, a table, and a header row with
			// localized text 306.
			sw.WriteLine("<InfoBoxes>");
			sw.WriteLine("<InfoBox>");
            
			// Tabelle beginnt.
			sw.WriteLine("<table class='InfoBoxTable'>");
            
			// kGrid HeaderFooter beginnt.
			sw.WriteLine("<thead class='InfoBoxHeader'>");
			sw.WriteLine("<tr><td colspan='2'>" + LanguageCollection.getTextForID(lpwebfrontend.Language, 306) + "</td></tr>");
			sw.WriteLine("</thead>");

			// kGrid Body beginnt.
			sw.WriteLine("<tbody class='InfoBoxDetail'>");

            
			// Each block checks the label text against the user's hidden-field list afresh and
			// writes its row only when IndexOf finds no match; a match anywhere in that value,
			// even inside a longer label, hides the row.
			if (lpwebfrontend.userloggedin.getFieldByName("DisplayFieldsWASRequest").AsString.IndexOf(LanguageCollection.getTextForID(lpwebfrontend.Language, 85)) == -1)
			{
				sw.WriteLine("<tr>");
				sw.WriteLine("<td>" + LanguageCollection.getTextForID(lpwebfrontend.Language, 85) + ":</td>");
				sw.WriteLine("<td>" + WebUtility.HtmlEncode(sProjectname) + "</td>");
				sw.WriteLine("</tr>");
				sw.WriteLine("<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
				iWritten++;
			}			
			if (lpwebfrontend.userloggedin.getFieldByName("DisplayFieldsWASRequest").AsString.IndexOf(LanguageCollection.getTextForID(lpwebfrontend.Language, 44)) == -1)
			{
				sw.WriteLine("<tr>");
				sw.WriteLine("<td>" + LanguageCollection.getTextForID(lpwebfrontend.Language, 44) + ":</td>");
				sw.WriteLine("<td>" + WebUtility.HtmlEncode(sLicenceId) + "</td>");
				sw.WriteLine("</tr>");
				sw.WriteLine("<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
				iWritten++;
			}
			if (lpwebfrontend.userloggedin.getFieldByName("DisplayFieldsWASRequest").AsString.IndexOf(LanguageCollection.getTextForID(lpwebfrontend.Language, 45)) == -1)
			{
				sw.WriteLine("<tr>");
				sw.WriteLine("<td>" + LanguageCollection.getTextForID(lpwebfrontend.Language, 45) + ":</td>");
				// The email is HTML-encoded in both the mailto href and the visible link text.
				sw.WriteLine("<td><a href='mailto:" + WebUtility.HtmlEncode(sEmail) + "'>" + WebUtility.HtmlEncode(sEmail) + "</a></td>");
				sw.WriteLine("</tr>");
				sw.WriteLine("<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
				iWritten++;
			}
			if (lpwebfrontend.userloggedin.getFieldByName("DisplayFieldsWASRequest").AsString.IndexOf(LanguageCollection.getTextForID(lpwebfrontend.Language, 39)) == -1)
			{
				sw.WriteLine("<tr>");
				sw.WriteLine("<td>" + LanguageCollection.getTextForID(lpwebfrontend.Language, 39) + ":</td>");
				sw.WriteLine("<td>" + WebUtility.HtmlEncode(sTheKey) + "</td>");
				sw.WriteLine("</tr>");
				sw.WriteLine("<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
				iWritten++;
			}
			if (lpwebfrontend.userloggedin.getFieldByName("DisplayFieldsWASRequest").AsString.IndexOf(LanguageCollection.getTextForID(lpwebfrontend.Language, 97)) == -1)
			{
				sw.WriteLine("<tr>");
				sw.WriteLine("<td>" + LanguageCollection.getTextForID(lpwebfrontend.Language, 97) + ":</td>");
				sw.WriteLine("<td>" + WebUtility.HtmlEncode(sLPVersion) + "</td>");
				sw.WriteLine("</tr>");
				sw.WriteLine("<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
				iWritten++;
			}
			if (lpwebfrontend.userloggedin.getFieldByName("DisplayFieldsWASRequest").AsString.IndexOf(LanguageCollection.getTextForID(lpwebfrontend.Language, 38)) == -1)
			{
				sw.WriteLine("<tr>");
				sw.WriteLine("<td>" + LanguageCollection.getTextForID(lpwebfrontend.Language, 38) + ":</td>");
				sw.WriteLine("<td>" + WebUtility.HtmlEncode(sCustomername) + "</td>");
				sw.WriteLine("</tr>");
				sw.WriteLine("<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
				iWritten++;
			}
			if (lpwebfrontend.userloggedin.getFieldByName("DisplayFieldsWASRequest").AsString.IndexOf(LanguageCollection.getTextForID(lpwebfrontend.Language, 98)) == -1)
			{
				sw.WriteLine("<tr>");
				sw.WriteLine("<td>" + LanguageCollection.getTextForID(lpwebfrontend.Language, 98) + ":</td>");
				sw.WriteLine("<td>" + WebUtility.HtmlEncode(sOEMName) + "</td>");
				sw.WriteLine("</tr>");
				sw.WriteLine("<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
				iWritten++;
			}
			if (lpwebfrontend.userloggedin.getFieldByName("DisplayFieldsWASRequest").AsString.IndexOf(LanguageCollection.getTextForID(lpwebfrontend.Language, 99)) == -1)
			{
				sw.WriteLine("<tr>");
				sw.WriteLine("<td>" + LanguageCollection.getTextForID(lpwebfrontend.Language, 99) + ":</td>");
				// The run number and, further down, the file version are integer text or empty, so
				// they are written without encoding.
				sw.WriteLine("<td>" + sRunNo + "</td>");
				sw.WriteLine("</tr>");
				sw.WriteLine("<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
				iWritten++;
			}
			if (lpwebfrontend.userloggedin.getFieldByName("DisplayFieldsWASRequest").AsString.IndexOf(LanguageCollection.getTextForID(lpwebfrontend.Language, 46)) == -1)
			{
				sw.WriteLine("<tr>");
				sw.WriteLine("<td>" + LanguageCollection.getTextForID(lpwebfrontend.Language, 46) + ":</td>");
				sw.WriteLine("<td>" + WebUtility.HtmlEncode(sModuleId) + "</td>");
				sw.WriteLine("</tr>");
				sw.WriteLine("<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
				iWritten++;
			}
			if (lpwebfrontend.userloggedin.getFieldByName("DisplayFieldsWASRequest").AsString.IndexOf(LanguageCollection.getTextForID(lpwebfrontend.Language, 100)) == -1)
			{
				sw.WriteLine("<tr>");
				sw.WriteLine("<td>" + LanguageCollection.getTextForID(lpwebfrontend.Language, 100) + ":</td>");
				// Request time and file date both go through the same DateTime converter, each
				// with an empty second argument.
				sw.WriteLine("<td>" + lpwebfrontend.DataManipulation.DateTime.DB2DisplayValue(sRequestTime, "") + "</td>");
				sw.WriteLine("</tr>");
				sw.WriteLine("<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
				iWritten++;
			}
			if (lpwebfrontend.userloggedin.getFieldByName("DisplayFieldsWASRequest").AsString.IndexOf(LanguageCollection.getTextForID(lpwebfrontend.Language, 68)) == -1)
			{
				sw.WriteLine("<tr>");
				sw.WriteLine("<td>" + LanguageCollection.getTextForID(lpwebfrontend.Language, 68) + ":</td>");
				sw.WriteLine("<td>" + lpwebfrontend.DataManipulation.RequestType.DB2DisplayValue(sRequestType, "") + "</td>");
				sw.WriteLine("</tr>");
				sw.WriteLine("<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
				iWritten++;
			}
			if (lpwebfrontend.userloggedin.getFieldByName("DisplayFieldsWASRequest").AsString.IndexOf(LanguageCollection.getTextForID(lpwebfrontend.Language, 96)) == -1)
			{
				sw.WriteLine("<tr>");
				sw.WriteLine("<td>" + LanguageCollection.getTextForID(lpwebfrontend.Language, 96) + ":</td>");
				sw.WriteLine("<td>" + lpwebfrontend.DataManipulation.DateTime.DB2DisplayValue(sFileDate, "") + "</td>");
				sw.WriteLine("</tr>");
				sw.WriteLine("<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
				iWritten++;
			}
			if (lpwebfrontend.userloggedin.getFieldByName("DisplayFieldsWASRequest").AsString.IndexOf(LanguageCollection.getTextForID(lpwebfrontend.Language, 95)) == -1)
			{
				sw.WriteLine("<tr>");
				sw.WriteLine("<td>" + LanguageCollection.getTextForID(lpwebfrontend.Language, 95) + ":</td>");
				sw.WriteLine("<td>" + (sFileVersion) + "</td>");
				sw.WriteLine("</tr>");
				sw.WriteLine("<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
				iWritten++;
			}			
			if (lpwebfrontend.userloggedin.getFieldByName("DisplayFieldsWASRequest").AsString.IndexOf(LanguageCollection.getTextForID(lpwebfrontend.Language, 69)) == -1)
			{
				sw.WriteLine("<tr>");
				sw.WriteLine("<td>" + LanguageCollection.getTextForID(lpwebfrontend.Language, 69) + ":</td>");
				// Result is the only converter given a real second argument, the history result.
				// This last row, unlike every row before it, is not followed by an InfoBoxLine
				// separator.
				sw.WriteLine("<td>" + lpwebfrontend.DataManipulation.RequestResult.DB2DisplayValue(sResult, sHistoryResult) + "</td>");
				sw.WriteLine("</tr>");
				iWritten++;
			}

			// kGrid Body endet.
			sw.WriteLine("</tbody>");
            
                        
			// Tabelle endet.
			sw.WriteLine("</table>");
            
			sw.WriteLine("</InfoBox>");
			sw.WriteLine("</InfoBoxes>");

			// Schliesst den Stream.
			sw.Close();
            
            
			//Die Datei enthält keine Einträge. Anzeige kann entfallen.
			if (iWritten == 0)
			{
				// The file remains on disk even when it has no rows; clearing the path is what
				// tells the caller to skip displaying it.
				sPath = "";
			}

			return sPath;
		}

	}
}
