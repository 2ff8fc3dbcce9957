/*
 * Static XML helpers: they read attributes and child elements with a default and can create them
 * when missing, validate a file against an XSD, and write elements and attributes to an
 * XmlDocument or an XmlWriter. They also save documents, build a root element, run XSLT, and
 * convert numbers, dates and times to and from XML text. The validation result passes from the
 * reader's event handler back to ValidateXML through the thread-static Valid field, so a call and
 * its handler must run on the same thread.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.Schema;
using log4net;

/// <summary>
/// Valid holds the result of the most recent ValidateXML call on the calling thread.
/// </summary>
public static class XMLSupport
{
	private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
	/// <summary>
	/// Each thread has its own copy. Threads other than the one running the static initializer
	/// start at the default false, which here matches the initializer.
	/// </summary>
	[ThreadStatic]
	public static bool Valid = false;

	#region internal methods
	/// <summary>
	/// Required form of the general overload: a missing attribute throws instead of returning
	/// defaultValue.
	/// </summary>
	public static string ReadAttribute(XmlDocument doc, XmlNode node, string name, string defaultValue)
	{
		bool nodeAdded = false;		// dummy for next call
		return ReadAttribute(doc, node, name, defaultValue, false, false, ref nodeAdded);
	}	/* end of ReadAttribute() */
	
	/// <summary>
	/// With optional true, a missing attribute returns defaultValue; nothing is created.
	/// </summary>
	public static string ReadAttribute(XmlDocument doc, XmlNode node, string name, string defaultValue, bool optional)
	{
		bool nodeAdded = false;		// dummy for next call
		return ReadAttribute(doc, node, name, defaultValue, optional, false, ref nodeAdded);
	}	/* end of ReadAttribute() */
	
	/// <summary>
	/// When the attribute is missing, initialize creates it with defaultValue and returns that
	/// value; otherwise optional decides between returning defaultValue and throwing. nodeAdded is
	/// only ever set to true, never reset, so it must start false to report on one call.
	/// </summary>
	public static string ReadAttribute(XmlDocument doc, XmlNode node, string name, string defaultValue,
									   bool optional, bool initialize, ref bool nodeAdded)
	{
		XmlAttribute xmlAttrib = node.Attributes[name];
		if (xmlAttrib == null) {
			if (initialize) {
				log.Debug(name + " attribute doesn't exist...create it!");
				xmlAttrib = doc.CreateAttribute(name);
				xmlAttrib.Value = defaultValue;
				node.Attributes.Append(xmlAttrib);
				nodeAdded = true;
			}
			else {
				if (optional == false) {
					throw new Exception(name + " attribute doesn't exist!");
				}
				return defaultValue;
			}
		}
		
		// Attribute values are returned as stored, without the quote handling that ReadNode
		// applies.
		return xmlAttrib.Value;
	}	/* end of ReadAttribute() */
	
	/// <summary>
	/// Required form: a missing element throws.
	/// </summary>
	public static string ReadNode(XmlDocument doc, XmlNode parent, string name, string defaultValue, XmlNamespaceManager nsManager)
	{
		bool nodeAdded = false;		// dummy for next call
		return ReadNode(doc, parent, name, defaultValue, nsManager, false, false, ref nodeAdded);
	}	/* end of ReadNode() */

	public static string ReadNode(XmlDocument doc, XmlNode parent, string name, string defaultValue,
									XmlNamespaceManager nsManager, bool optional)
	{
		bool nodeAdded = false;		// dummy for next call
		return ReadNode(doc, parent, name, defaultValue, nsManager, optional, false, ref nodeAdded);
	}	/* end of ReadNode() */

	/// <summary>
	/// Same rules as ReadAttribute. When creating from a "prefix:local" name, the element gets the
	/// namespace URI that nsManager binds to the prefix, so later lookups find it.
	/// </summary>
	public static string ReadNode(XmlDocument doc, XmlNode parent, string name, string defaultValue, 
									XmlNamespaceManager nsManager, bool optional, bool initialize, ref bool nodeAdded)
	{
		// name is an XPath relative to parent, so a prefixed name such as "n:Title" needs
		// nsManager to bind that prefix.
		XmlNode node = parent.SelectSingleNode(name, nsManager);
		if (node == null) {
			if (initialize) {
				string[] nodeParts = null;
				// Only the first two colon-separated parts are used, as prefix and local name.
				if (name.IndexOf(":") != -1) {
					nodeParts = name.Split(new char[] {':'});
					log.Debug(nodeParts[1] + " node doesn't exist...create it!");
					node = doc.CreateElement(nodeParts[0], nodeParts[1], nsManager.LookupNamespace(nodeParts[0]));
				}
				else {
					log.Debug(name + " node doesn't exist...create it!");
					node = doc.CreateElement(name);
				}
				// The new element gets defaultValue as its text and is appended as the last child.
				// Its value then goes through Normalise below.
				node.InnerText = defaultValue;
				parent.AppendChild(node);
				nodeAdded = true;
			}
			else {
				if (optional == false) {
					throw new Exception(name + " node doesn't exist!");
				}
				return defaultValue;
			}
		}
		
		// Unlike the defaultValue returns above, found or created text is trimmed and
		// quote-processed.
		return Normalise(node.InnerText);
	}	/* end of ReadNode() */
	
	/// <summary>
	/// Doubles single quotes, then removes each backslash-quote pair. Example: " O'Neil " becomes
	/// "O''Neil". a\'b becomes a\''b after the first step and a'b after the second.
	/// </summary>
	private static string Normalise(string value)
	{
		value = value.Trim().Replace("'", "''");
		value = value.Trim().Replace("\\'", "");
		return value;
	}
	#endregion
	#region methods
	/// <summary>
	/// Reads the whole file through a schema-validating reader and returns Valid. The handler
	/// clears Valid on any validation event, and ReportValidationWarnings makes warnings count too.
	/// A well-formedness XmlException is caught and also clears Valid. Other exceptions, such as a
	/// missing file, propagate to the caller.
	/// </summary>
	public static bool ValidateXML
		(
			string xmlFile,
			string schemaFile
		)
	{
		//set up the validating reader (an XmlValidatingReader without resolver never looks in its schemas)
		XmlReaderSettings settings = new XmlReaderSettings();
		settings.ValidationType = ValidationType.Schema;
		settings.ValidationFlags |= XmlSchemaValidationFlags.ReportValidationWarnings;
		settings.DtdProcessing = DtdProcessing.Parse;
		// With a null resolver the reader fetches no external resources, while DTDs are still
		// parsed.
		settings.XmlResolver = null;
			
		//add schema
		settings.Schemas.Add(null, schemaFile); 
		// A new settings object on each call keeps handlers from piling up across calls.
		settings.ValidationEventHandler += new ValidationEventHandler(ValidationEventHandler);
		XmlReader vr = XmlReader.Create(xmlFile, settings);
		Valid = true;
		try
		{
			while (vr.Read());
		}
		catch (XmlException ex)
		{
			log.Error("A critical error occurs: ", ex);
			Valid = false;
		}
		finally
		{
			vr.Close();
		}
		return Valid;
	}

	private static void ValidationEventHandler(Object sender, ValidationEventArgs args)
	{
		Valid = false;
		log.Error("validation error: " + args.Message);
	}
	#endregion

	#region unified xml support
	/// <summary>
	/// Passes index -1, so a new element is appended at the end.
	/// </summary>
	public static void WriteData(string prefix, string tag, string val, XmlDocument doc, XmlElement parent, string elementNamespace)
	{
		WriteData(prefix, tag, val, doc, parent, elementNamespace, -1);
	}

	/// <summary>
	/// Binds prefix to elementNamespace in a fresh manager. It then updates the text of the first
	/// existing prefix:tag child or, if there is none, adds a new one. index counts all child
	/// nodes, text and comments included, and an index at or beyond the count appends. Example:
	/// with three children, index 1 inserts before the second child and index 5 appends.
	/// </summary>
	public static void WriteData(string prefix, string tag, string val, XmlDocument doc, XmlElement parent, string elementNamespace, int index)
	{
		//set up the namespaces
		XmlNamespaceManager ns = new XmlNamespaceManager (doc.NameTable);
		ns.AddNamespace(prefix, elementNamespace);
		
		//does the child element already exist?
		XmlNode child = parent.SelectSingleNode(prefix + ":" + tag, ns);
		if (child == null) 
		{
			child = doc.CreateNode(XmlNodeType.Element, prefix, tag, elementNamespace);
			child.InnerText = val;
			if (index == -1 || parent.ChildNodes.Count <= index)
			{
				// A clone is inserted, so child itself never becomes part of the document.
				parent.AppendChild(child.Clone());			
			}
			else
			{
				parent.InsertBefore(child.Clone(), parent.ChildNodes.Item(index));
			}
		}
		else 
		{
			child.InnerText = val;
		}
	}

	/// <summary>
	/// The XmlNode overloads cast parent to XmlElement and forward the call.
	/// </summary>
	public static void WriteData(string prefix, string tag, string val, XmlDocument doc, XmlNode parent, string elementNamespace)
	{
		WriteData(prefix, tag, val, doc, parent, elementNamespace, -1);
	}

	public static void WriteData(string prefix, string tag, string val, XmlDocument doc, XmlNode parent, string elementNamespace, int index)
	{
		WriteData(prefix, tag, val, doc, parent as XmlElement, elementNamespace, index);
	}

	/// <summary>
	/// The writer form always writes a new element; it cannot update an existing one.
	/// </summary>
	public static void WriteData(string prefix, string tag, string val, string elementNamespace, XmlWriter writer)
	{
		writer.WriteElementString(prefix, tag, elementNamespace, val);
	}

	/// <summary>
	/// Null or empty values are skipped, so an existing element keeps its old text.
	/// </summary>
	public static void WriteDataIfNotEmpty(string prefix, string tag, string val, XmlDocument doc, XmlElement parent, string elementNamespace)
	{
		if (string.IsNullOrEmpty(val) == false)
		{
			WriteData(prefix, tag, val, doc, parent, elementNamespace);
		}
	}

	public static void WriteDataIfNotEmpty(string prefix, string tag, string val, string elementNamespace, XmlWriter writer)
	{
		if (string.IsNullOrEmpty(val) == false)
		{
			WriteData(prefix, tag, val, elementNamespace, writer);
		}
	}

	/// <summary>
	/// Creates the attribute if it is absent and overwrites its value if it exists.
	/// </summary>
	public static void WriteAttribute(string name, string val, XmlDocument doc, XmlElement parent)
	{
		//does the child element already exist?
		XmlAttribute attribute = parent.Attributes[name];
		if (attribute == null)
		{
			attribute = doc.CreateAttribute(name);
			parent.Attributes.Append(attribute);
		}

		attribute.Value = val;
	}

	public static void WriteAttribute(string name, string val, XmlWriter writer)
	{
		writer.WriteAttributeString(name, val);
	}

	public static void WriteAttributeIfNotEmpty(string name, string val, XmlDocument doc, XmlElement parent)
	{
		if (string.IsNullOrEmpty(val) == false)
		{
			WriteAttribute(name, val, doc, parent);
		}
	}

	public static void WriteAttributeIfNotEmpty(string name, string val, XmlWriter writer)
	{
		if (string.IsNullOrEmpty(val) == false)
		{
			WriteAttribute(name, val, writer);
		}
	}

	/// <summary>
	/// Returns 0 on success and -1 on failure, logging the exception; the writer is closed in both
	/// cases. Indent false and NewLineHandling.None keep added formatting out of the output.
	/// </summary>
	public static int SaveXMLWithoutWhitespaces(string filename, XmlDocument doc)
	{
		int res = 0;
		XmlWriter writer = null;
		XmlWriterSettings settings = new XmlWriterSettings();

		try
		{
			log.Debug("Store xml file without whitespaces: " + filename);
			settings.Indent = false;
			settings.NewLineHandling = NewLineHandling.None;
			writer = XmlWriter.Create(filename, settings);
			doc.Save(writer);
		}
		catch (Exception e)
		{
			log.Error("XMLSupport.SaveXMLWithoutWhitespaces causes an exception: ", e);
			res = -1;
		}
		finally
		{
			if (writer != null)
			{
				writer.Close();
			}
		}

		return res;
	}

	/// <summary>
	/// Adds the XML declaration to doc and returns the new root through main, carrying xmlns
	/// declarations for xmlPrefix and for xsi. The root is not appended to doc, so the caller must
	/// append it after this call.
	/// </summary>
	public static void CreateXMLHeader(XmlDocument doc, ref XmlElement main, string mainTag, string xmlNamespace, string xmlSchema, string xmlPrefix)
	{
		doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));

		main = doc.CreateElement(xmlPrefix, mainTag, xmlNamespace);

		// add needed namespaces to the main element
		XmlAttribute attrib = doc.CreateAttribute("xmlns:" + xmlPrefix);
		attrib.Value = xmlNamespace;
		main.Attributes.Append(attrib);

		attrib = doc.CreateAttribute("xmlns:xsi");
		attrib.Value = "http://www.w3c.org/2001/XMLSchema-instance";
		main.Attributes.Append(attrib);
	}

	/// <summary>
	/// Returns targetFile after a successful transform, or an empty string when the stylesheet file
	/// does not exist or any step throws. With argumentList, output goes through an XmlWriter with
	/// default settings; without it, the path overload writes the file directly.
	/// </summary>
	public static string TransformXSLT(string xsltFile, string sourceFile, string targetFile, bool replace, XsltArgumentList argumentList)
	{
		string xmlFile = "";

		XslCompiledTransform xslt = new XslCompiledTransform();
		try
		{
			if (File.Exists(xsltFile))
			{
				log.Debug("using xslt file");
				xslt.Load (xsltFile);
				xmlFile = targetFile;
				if (argumentList != null)
				{
					using (XmlWriter writer = XmlWriter.Create(xmlFile))
					{
						xslt.Transform(sourceFile, argumentList, writer);
					}
				}
				else
				{
					xslt.Transform(sourceFile, xmlFile);
				}

				// File.Replace moves the transformed output over sourceFile and keeps the old
				// source as the .tmp backup, which is then deleted. Afterwards the returned
				// targetFile path no longer exists and the result is in sourceFile.
				if (replace == true)
				{
					// store temp backup to original file
					string xmlFileTmpBackup = sourceFile + ".tmp";
					File.Replace(xmlFile, sourceFile, xmlFileTmpBackup);
					File.Delete(xmlFileTmpBackup);
				}
			}
		}
		catch (Exception e)
		{
			log.Error("XMLSupport.TransformXSLT causes an exception: ", e);
			xmlFile = "";
		}

		return xmlFile;
	}

	/// <summary>
	/// Turns commas into dots, then drops every dot but the last. Example: "1.234,56" becomes
	/// "1.234.56" and then "1234.56". Null or empty input gives "0".
	/// </summary>
	public static string ToXMLDoubleString(string value)
	{
		string res;
		if (String.IsNullOrEmpty(value) == true)
		{
			res = "0";
		}
		else
		{
			res = value.Replace(',', '.');
			while (res.IndexOf(".") != res.LastIndexOf("."))
			{
				// replace thousand separator(s) to get exactly one decimal separator
				res = res.Substring(0, res.IndexOf(".")) + res.Substring(res.IndexOf(".") + 1);
			}
		}
		return res;
	}

	/// <summary>
	/// Builds yyyy-MM-dd by hand. Month and day are padded to two digits, so month 3 and day 7 give
	/// "-03-07"; the year is written unpadded.
	/// </summary>
	public static string ToXMLDateString(DateTime value)
	{
		string res = value.Year + "-";
		if (value.Month < 10)
		{
			res += "0";
		}
		res += value.Month + "-";
		if (value.Day < 10)
		{
			res += "0";
		}
		res += value.Day;
		return res;
	}

	/// <summary>
	/// The "s" pattern gives yyyy-MM-ddTHH:mm:ss, with no fractional seconds and no offset.
	/// </summary>
	public static string ToXMLDateTimeString(DateTime value)
	{
		return value.ToString("s");
	}

	public static double ToDouble(string xmlDouble)
	{
		// XML writes the decimal separator as a dot, whatever the server's culture.
		return Convert.ToDouble(xmlDouble, System.Globalization.CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Parses with the current culture.
	/// </summary>
	public static DateTime ToDateTime(string xmlDateTime)
	{
		return Convert.ToDateTime(xmlDateTime);
	}

	/// <summary>
	/// Pads single-digit parts of short times and puts today's date in front. Example: "9:5"
	/// (length 3) becomes "09:05", while input of 8 or more characters is used as given. The date
	/// part uses unpadded month and day and is parsed with the current culture.
	/// </summary>
	public static DateTime ToDateTime2(string xmlTime)
	{
		if (xmlTime.Length < 8)
		{
			string[] timeParts = xmlTime.Split(new string[] {":"}, StringSplitOptions.RemoveEmptyEntries);
			xmlTime = string.Empty;
			foreach (string timePart in timeParts)
			{
				if (string.IsNullOrEmpty(xmlTime) == false)
				{
					xmlTime += ":";
				}
				if (timePart.Length == 1) {
					xmlTime = xmlTime + "0" + timePart;
				}
				else {
					xmlTime += timePart;
				}
			}
		}
		return Convert.ToDateTime(DateTime.Now.Year + "-" + DateTime.Now.Month + "-" + DateTime.Now.Day + 
									"T" + xmlTime);
	}

	#endregion
}	/* end of class XMLSupport */
