/*
 * Loads one activation record from a SqlDataReader and renders it as an XML infobox file for the
 * web frontend. The constructor copies the first row's columns by position into string fields and
 * closes the reader. WriteXMLFile then writes a table of localized label and value rows. It leaves
 * out any row whose label the logged-in user has listed in DisplayFieldsWASRequest. It returns the
 * file's path relative to the pagecontent folder, or an empty string when no row was written. The
 * constructor must run first, because WriteXMLFile reads only these fields.
 */
using System;
using System.IO;
using System.Net;
using MKLanguageCollection;

using System.Data.SqlClient;

namespace MelriRa
{
	/// <summary>
	/// Summary description for LPwasactivationinfo.
	/// </summary>
	public class LPWASActivationInfo
	{
		/// <summary>
		/// Each field holds the text form of one column. A field stays empty when its column was
		/// DBNull or the reader had no rows, so later code cannot tell a NULL column from a missing
		/// row.
		/// </summary>
		private string sIdWASActivation = "";
		private string sProjectname = "";
		private string sModuleId = "";
		private string sKeyType = "";
		private string sEntrykey = "";
		private string sIsLocked = "";
		private string sTries = "";
		private string sMaxTries = "";
		private string sCheckLicenceDays = "";
		private string sExternalGroup = "";
		private string sExternalId = "";
		private string sNotice = "";

		/// <summary>
		/// Reads only the first row, addressing columns by position. The query must return them in
		/// exactly the order of the fields above and with matching types, or the typed getters
		/// throw InvalidCastException. The reader is closed at the end even when it had no rows, so
		/// the caller cannot read further from it.
		/// </summary>
		public LPWASActivationInfo(SqlDataReader reader)
		{
			// Starting at -1 lets each ++i pre-increment yield 0, 1, 2 and so on for the
			// successive columns.
			int i = -1;
			if (!reader.IsClosed && reader.HasRows)
			{
				// HasRows has already guaranteed at least one row, so the result of Read is not
				// checked.
				reader.Read(); 
				if (!reader.IsDBNull(++i))
				{
					sIdWASActivation = reader.GetInt32(i).ToString();
				}
				if (!reader.IsDBNull(++i))
				{
					sProjectname = reader.GetString(i);
				}
				if (!reader.IsDBNull(++i))
				{
					sModuleId = reader.GetString(i);
				}
				if (!reader.IsDBNull(++i))
				{
					sKeyType = reader.GetInt32(i).ToString();
				}
				if (!reader.IsDBNull(++i))
				{
					sEntrykey = reader.GetString(i);
				}
				if (!reader.IsDBNull(++i))
				{
					// A bit column becomes the text "True" or "False", which is the form later
					// handed to IsLocked.DB2DisplayValue.
					sIsLocked = reader.GetBoolean(i).ToString();
				}
				if (!reader.IsDBNull(++i))
				{
					sTries = reader.GetInt32(i).ToString();
				}
				if (!reader.IsDBNull(++i))
				{
					sMaxTries = reader.GetInt32(i).ToString();
				}
				if (!reader.IsDBNull(++i))
				{
					sCheckLicenceDays = reader.GetInt32(i).ToString();
				}
				if (!reader.IsDBNull(++i))
				{
					sExternalGroup = reader.GetString(i);
				}
				if (!reader.IsDBNull(++i))
				{
					sExternalId = reader.GetString(i);
				}
				if (!reader.IsDBNull(++i))
				{
					sNotice = reader.GetString(i);
				}
			}			
			reader.Close();
		}
		/// <summary>
		/// Writes the infobox file for this activation and returns its path relative to
		/// pagecontent. The file name is appended directly to path, so path must end with a
		/// directory separator.
		/// </summary>
		public string WriteXMLFile(DraleLiaFrontend lpwebfrontend, string path)
		{
			string sPath;
			// Counts the rows actually written; at the end this count alone decides whether the
			// caller gets a path.
			int iWritten = 0;

			// With path C:\web\pagecontent\tmp\ and id 17, the file becomes
			// C:\web\pagecontent\tmp\A17.xml and the returned path pagecontent/tmp/A17.xml. If
			// path does not contain "pagecontent", IndexOf returns -1 and Substring throws before
			// any file is created. A NULL id yields the name A.xml.
			path = path + "A" + sIdWASActivation + ".xml";
            
			// erstelle relativen Pfad
			sPath = path.Substring(path.IndexOf("pagecontent")).Replace('\\', '/');

			// Erstellt den Dateistream.
			StreamWriter sw = new StreamWriter(path, false);
            
			// Schreibt den Kram.
			sw.WriteLine("<?xml version='1.0' encoding='utf-8' ?>");
			// The fixed wrapper is InfoBoxes, then InfoBox, then a table with CSS classes for
			// header, detail and separator rows; its single header cell shows localized text 306.
			sw.WriteLine("<InfoBoxes>");
			sw.WriteLine("<InfoBox>");

			// Tabelle beginnt.
			sw.WriteLine("<table class='InfoBoxTable'>");
            
			// kGrid HeaderFooter beginnt.
			sw.WriteLine("<thead class='InfoBoxHeader'>");
			// Label texts come from LanguageCollection in the frontend's current language and are
			// written without HTML encoding.
			sw.WriteLine("<tr><td colspan='2'>" + LanguageCollection.getTextForID(lpwebfrontend.Language, 306) + "</td></tr>");
			sw.WriteLine("</thead>");

			// kGrid Body beginnt.
			sw.WriteLine("<tbody class='InfoBoxDetail'>");

			// A row is written only when its localized label does not occur as a substring of the
			// user's DisplayFieldsWASRequest value. For example, if that value contains the text
			// for ID 85, the project row is skipped. Matching is by text, so the value matches
			// labels in one language only, and a label that appears inside any longer listed label
			// is hidden as well.
			if (lpwebfrontend.userloggedin.getFieldByName("DisplayFieldsWASRequest").AsString.IndexOf(LanguageCollection.getTextForID(lpwebfrontend.Language, 85)) == -1)
			{
				sw.WriteLine("<tr>");
				sw.WriteLine("<td>" + LanguageCollection.getTextForID(lpwebfrontend.Language, 85) + ":</td>");
				sw.WriteLine("<td>" + WebUtility.HtmlEncode(sProjectname) + "</td>");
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
			if (lpwebfrontend.userloggedin.getFieldByName("DisplayFieldsWASRequest").AsString.IndexOf(LanguageCollection.getTextForID(lpwebfrontend.Language, 37)) == -1)
			{
				sw.WriteLine("<tr>");
				sw.WriteLine("<td>" + LanguageCollection.getTextForID(lpwebfrontend.Language, 37) + ":</td>");
				// Key type and lock state pass through DataManipulation converters instead of
				// HtmlEncode; each receives an empty second argument.
				sw.WriteLine("<td>" + lpwebfrontend.DataManipulation.KeyType.DB2DisplayValue(sKeyType, "") + "</td>");
				sw.WriteLine("</tr>");
				sw.WriteLine("<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
				iWritten++;
			}
			if (lpwebfrontend.userloggedin.getFieldByName("DisplayFieldsWASRequest").AsString.IndexOf(LanguageCollection.getTextForID(lpwebfrontend.Language, 39)) == -1)
			{
				sw.WriteLine("<tr>");
				sw.WriteLine("<td>" + LanguageCollection.getTextForID(lpwebfrontend.Language, 39) + ":</td>");
				sw.WriteLine("<td>" + WebUtility.HtmlEncode(sEntrykey) + "</td>");
				sw.WriteLine("</tr>");
				sw.WriteLine("<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
				iWritten++;
			}

			if (lpwebfrontend.userloggedin.getFieldByName("DisplayFieldsWASRequest").AsString.IndexOf(LanguageCollection.getTextForID(lpwebfrontend.Language, 35)) == -1)
			{
				sw.WriteLine("<tr>");
				sw.WriteLine("<td>" + LanguageCollection.getTextForID(lpwebfrontend.Language, 35) + ":</td>");
				sw.WriteLine("<td>" + lpwebfrontend.DataManipulation.IsLocked.DB2DisplayValue(sIsLocked, "") + "</td>");
				sw.WriteLine("</tr>");
				sw.WriteLine("<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
				iWritten++;
			}
			if (lpwebfrontend.userloggedin.getFieldByName("DisplayFieldsWASRequest").AsString.IndexOf(LanguageCollection.getTextForID(lpwebfrontend.Language, 70)) == -1)
			{
				sw.WriteLine("<tr>");
				sw.WriteLine("<td>" + LanguageCollection.getTextForID(lpwebfrontend.Language, 70) + ":</td>");
				// Tries and licence check days hold integer text or an empty string, and are
				// written as they are.
				sw.WriteLine("<td>" + sTries + "</td>");
				sw.WriteLine("</tr>");
				sw.WriteLine("<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
				iWritten++;
			}	
			if (lpwebfrontend.userloggedin.getFieldByName("DisplayFieldsWASRequest").AsString.IndexOf(LanguageCollection.getTextForID(lpwebfrontend.Language, 36)) == -1)
			{
				sw.WriteLine("<tr>");
				sw.WriteLine("<td>" + LanguageCollection.getTextForID(lpwebfrontend.Language, 36) + ":</td>");
				// When MaxTries was NULL, the value comes from getMaxTries for this project and
				// key type. In that case Convert.ToInt32 throws FormatException if the key type
				// was NULL as well.
				if (sMaxTries != "")
				{
					sw.WriteLine("<td>" + sMaxTries + "</td>");
				}
				else
				{
					sw.WriteLine("<td>" + lpwebfrontend.getMaxTries(sProjectname, Convert.ToInt32(sKeyType)) + "</td>");
				}
				sw.WriteLine("</tr>");
				sw.WriteLine("<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
				iWritten++;
			}    
			if (lpwebfrontend.userloggedin.getFieldByName("DisplayFieldsWASRequest").AsString.IndexOf(LanguageCollection.getTextForID(lpwebfrontend.Language, 71)) == -1)
			{
				sw.WriteLine("<tr>");
				sw.WriteLine("<td>" + LanguageCollection.getTextForID(lpwebfrontend.Language, 71) + ":</td>");
				sw.WriteLine("<td>" + sCheckLicenceDays + "</td>");
				sw.WriteLine("</tr>");
				sw.WriteLine("<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
				iWritten++;
			}			
			if (lpwebfrontend.userloggedin.getFieldByName("DisplayFieldsWASRequest").AsString.IndexOf(LanguageCollection.getTextForID(lpwebfrontend.Language, 87)) == -1)
			{
				sw.WriteLine("<tr>");
				sw.WriteLine("<td>" + LanguageCollection.getTextForID(lpwebfrontend.Language, 87) + ":</td>");
				sw.WriteLine("<td>" + WebUtility.HtmlEncode(sExternalGroup) + "</td>");
				sw.WriteLine("</tr>");
				sw.WriteLine("<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
				iWritten++;
			}
			if (lpwebfrontend.userloggedin.getFieldByName("DisplayFieldsWASRequest").AsString.IndexOf(LanguageCollection.getTextForID(lpwebfrontend.Language, 88)) == -1)
			{
				sw.WriteLine("<tr>");
				sw.WriteLine("<td>" + LanguageCollection.getTextForID(lpwebfrontend.Language, 88) + ":</td>");
				sw.WriteLine("<td>" + WebUtility.HtmlEncode(sExternalId) + "</td>");
				sw.WriteLine("</tr>");
				sw.WriteLine("<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
				iWritten++;
			}
			if (lpwebfrontend.userloggedin.getFieldByName("DisplayFieldsWASRequest").AsString.IndexOf(LanguageCollection.getTextForID(lpwebfrontend.Language, 135)) == -1)
			{
				sw.WriteLine("<tr>");
				sw.WriteLine("<td>" + LanguageCollection.getTextForID(lpwebfrontend.Language, 135) + ":</td>");
				sw.WriteLine("<td>" + WebUtility.HtmlEncode(sNotice) + "</td>");
				sw.WriteLine("</tr>");
				sw.WriteLine("<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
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
				// The file has already been written and stays on disk; only the returned path is
				// cleared, which signals that there is nothing to display.
				sPath = "";
			}

			return sPath;
		}

	}
}
