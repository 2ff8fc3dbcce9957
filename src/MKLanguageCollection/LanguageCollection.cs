/*
 * Loads an XML language file into a process-wide list of languages and answers text lookups by
 * language short name and numeric id, falling back to "english". ReadLanguageFile turns each
 * language element into a Language, which takes its id/text pairs either from a separate file
 * named in its path element or from the main file's reference elements. The new list is then
 * swapped into the shared static field. getTextForID reloads from the last remembered path when
 * the list is empty or a lookup misses, and GetDefaultLanguageFromBrowser matches a request's
 * accepted languages against each language's code.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Threading;
using System.Web;
using System.Collections;

namespace MKLanguageCollection
{
    /// <summary>
    /// Class which manages references to external language files.
    /// </summary>
    public class LanguageCollection
    {
        /// <summary>
        /// Shared by all callers and replaced as a whole by ReadLanguageFile; volatile so other
        /// threads see a newly assigned list. Readers copy it into a local first, so one call works
        /// on a single list even if a reload swaps it meanwhile.
        /// </summary>
        private static volatile Languages languages = new Languages();
        /// <summary>
        /// Path given to the last ReadLanguageFile(path) call whose file existed; null until then,
        /// in which case the parameterless overload does nothing.
        /// </summary>
        private static string sPath;

        /// <summary>
        /// Gets a list of the avaible languages.
        /// </summary>
        public static Languages Languages
        {
            get
            {
                return languages;
            }
        }

        /// <summary>
        /// Check if the specified language is avaible.
        /// </summary>
        /// <param name="language">Short language name.</param>
        /// <returns>True = Avaibale / False = Not avaible</returns>
        public static bool Exists(string language)
        {
            // Matching ignores case, e.g. "DE" finds a language whose short name is "de"; a null
            // argument, or a language without a shortname element, throws NullReferenceException.
            Languages current = languages;
            for (int i = 0; i < current.Count; i++)
            {
                if (current[i].ShortName.ToLower() == language.ToLower())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Reads the specified language file.
        /// </summary>
        public static void ReadLanguageFile()
        {
            // Reloads from the remembered path; getTextForID uses this to retry after an empty
            // list or a missed lookup.
            ReadLanguageFile(sPath);
        }

        /// <summary>
        /// Reads the spefified language file.
        /// </summary>
        /// <param name="path">Path of the language file.</param>
        public static void ReadLanguageFile(string path)
        {
            // A null, empty or nonexistent path is ignored silently, leaving the current list and
            // remembered path unchanged.
            if (!string.IsNullOrEmpty(path))
            {
                if (File.Exists(path))
                {

                    // The path is remembered before parsing, so a file that then fails to parse is
                    // still the one later reloads retry.
                    sPath = path;

                    XmlDocument doc = new XmlDocument();
                    // With no resolver, external DTDs and entities referenced by the file are not
                    // fetched.
                    doc.XmlResolver = null;
                    doc.Load(path);

                    XmlNodeList node = doc.GetElementsByTagName("language");
                    // Every reference element of the whole document is passed to each Language,
                    // which uses them only when it has no separate file of its own.
                    XmlNodeList buffer = doc.GetElementsByTagName("reference");

                    // Replaced only after the file and all languages loaded, so a parse failure
                    // throws and leaves the previous list intact.
                    Languages loaded = new Languages();

                    if (node.Count > 0)
                    {
                        for (int i = 0; i < node.Count; i++)
                        {
                            loaded.Add(new Language(node.Item(i), buffer));
                        }
                    }
                    languages = loaded;
                }
            }
        }

        /// <summary>
        /// Returns the external string for the specified language.
        /// </summary>
        public static string getTextForID(string language, int id)
        {
            string buffer = "";

            // An empty list triggers a reload from the remembered path before searching.
            if (Languages.Count == 0)
            {
                ReadLanguageFile();
            }

            Languages current = languages;
            for (int i = 0; i < current.Count; i++)
            {
                if (current[i].ShortName.ToLower() == language.ToLower())
                {
                    // Tabs are removed anywhere in the text, not only at the ends, and surrounding
                    // whitespace is trimmed, so a text made only of whitespace counts as missing
                    // below.
                    buffer = current[i].getTextForID(id).Replace("\t", "").Trim();
                    break;
                }
            }

            // This comparison is case-sensitive, so a miss for "English" is retried once as
            // "english"; the nested call for "english" does not recurse further.
            if (string.IsNullOrEmpty(buffer) && language != "english")
            {
                buffer = getTextForID("english", id);
            }

            // A final miss reloads the file so that later calls see texts added since, but this
            // call still returns the empty string.
            if (string.IsNullOrEmpty(buffer))
            {
                ReadLanguageFile();
            }

            return buffer;
        }

        /// <summary>
        /// Gets the favoured language based on the UserLanguages in the given HTTP request
        /// </summary>
        /// <param name="Request">HttpRequest from the user containing the UserLanguages property</param>
        /// <param name="defaultLanguage">Language to fall back to, if no favoured and supported language could be found</param>
        /// <returns>Favoured language of the user</returns>
        public static string GetDefaultLanguageFromBrowser(System.Web.HttpRequest Request, string defaultLanguage)
        {
            string language = "";
            string result = "";
            try
            {
                Languages current = languages;
                // User languages are checked in the order the request lists them, and the first
                // one matching any loaded language wins; a null UserLanguages throws and is caught
                // below, yielding defaultLanguage.
                for (int i = 0; i < Request.UserLanguages.Length; i++)
                {
                    language = Request.UserLanguages[i];
                    // Only the part before the first hyphen is kept, e.g. "de-AT" becomes "de"; an
                    // entry such as "en;q=0.8" is kept whole.
                    if (language.IndexOf("-") != -1)
                        language = language.Split('-')[0];

                    for (int j = 0; j < current.Count; j++)
                    {
                        // This tests containment, not equality: "en;q=0.8" contains the code "en"
                        // and matches. An empty code matches every entry, and a null code reached
                        // here makes IndexOf throw, ending the search with defaultLanguage.
                        if (language.IndexOf(current[j].Code) != -1)
                        {
                            result = current[j].ShortName;
                            break;
                        }
                    }
                    if (result != "")
                        break;
                }
            }
            catch (Exception)
            {
                // Any failure discards a partial result and falls back to defaultLanguage.
                result = "";
            }
            if (result == "")
                result = defaultLanguage;
            return result;
        }
    }

    /// <summary>
    /// Ordered list of Language objects in file order; every lookup returns the first match, so
    /// later duplicates cannot be reached by key.
    /// </summary>
    public class Languages : CollectionBase
    {
        /// <summary>
        /// Adds a language to the collection.
        /// </summary>
        /// <param name="obj">Language</param>
        public void Add(Language obj)
        {
            this.List.Add(obj);
        }

        /// <summary>
        /// Gets the specified language.
        /// </summary>
        /// <param name="index">Index</param>
        public Language this[int index]
        {
            get
            {
                return List[index] as Language;
            }
        }

        /// <summary>
        /// Gets the specified language.
        /// </summary>
        /// <param name="shortname">Short name</param>
        public Language this[string shortname]
        {
            get
            {
                for (int i = 0; i < Count; i++)
                {
                    // Exact, case-sensitive comparison, unlike LanguageCollection.Exists; gives
                    // the same result as GetLanguageByShortName, null when nothing matches.
                    if (this[i].ShortName == shortname)
                    {
                        return this[i];
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the language specified by its name.
        /// </summary>
        /// <param name="name">Name</param>
        public Language GetLanguageByName(string name)
        {
            for (int i = 0; i < Count; i++)
            {
                if (this[i].Name == name)
                {
                    return this[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the language specified by its shortname.
        /// </summary>
        /// <param name="shortname">Shortname</param>
        public Language GetLanguageByShortName(string shortname)
        {
            for (int i = 0; i < Count; i++)
            {
                if (this[i].ShortName == shortname)
                {
                    return this[i];
                }
            }

            return null;
        }
        public Language GetLanguageByCode(string code)
        {
            for (int i = 0; i < Count; i++)
            {
                // Exact, case-sensitive match, unlike the containment test in
                // GetDefaultLanguageFromBrowser; null when no code matches.
                if (this[i].Code == code)
                {
                    return this[i];
                }
            }

            return null;
        }
    }

    /// <summary>
    /// One language's metadata plus its LanguageReference entries, kept in the order the reference
    /// elements appear.
    /// </summary>
    public class Language : CollectionBase
    {
        private string sName;
        private string sShortName;
        private string sTagName;
        private string sImagePath;
        private string sLanguageFilePath;
        private string sCode;

        /// <summary>
        /// Only the name is initialized; the other fields stay null and the collection empty.
        /// </summary>
        public Language()
        {
            sName = "";
        }

        /// <summary>
        /// Each child element is optional and its field stays null when absent.
        /// </summary>
        public Language(XmlNode node, XmlNodeList list)
        {
            if (node.SelectSingleNode("name") != null)
            {
                if (node.SelectSingleNode("name").InnerText != null)
                {
                    sName = node.SelectSingleNode("name").InnerText;
                }
            }

            if (node.SelectSingleNode("shortname") != null)
            {
                if (node.SelectSingleNode("shortname").InnerText != null)
                {
                    sShortName = node.SelectSingleNode("shortname").InnerText;
                }
            }

            if (node.SelectSingleNode("tagname") != null)
            {
                if (node.SelectSingleNode("tagname").InnerText != null)
                {
                    sTagName = node.SelectSingleNode("tagname").InnerText;
                }
            }

            if (node.SelectSingleNode("image") != null)
            {
                if (node.SelectSingleNode("image").InnerText != null)
                {
                    sImagePath = node.SelectSingleNode("image").InnerText;
                }
            }

            if (node.SelectSingleNode("path") != null)
            {
                if (node.SelectSingleNode("path").InnerText != null)
                {
                    // A path without a colon is taken as relative to the application domain's base
                    // directory, e.g. base "C:\app" and path "lang\de.xml" give
                    // "C:\app\lang\de.xml"; a path with a colon, such as one with a drive letter,
                    // is used as written.
                    if (node.SelectSingleNode("path").InnerText.IndexOf(":") == -1)
                    {
                        sLanguageFilePath = Thread.GetDomain().BaseDirectory;
                        if (!sLanguageFilePath.EndsWith("\\"))
                        {
                            sLanguageFilePath += "\\";
                        }
                        sLanguageFilePath += node.SelectSingleNode("path").InnerText;
                    }
                    else
                    {
                        sLanguageFilePath = node.SelectSingleNode("path").InnerText;
                    }
                }
            }
            if (node.SelectSingleNode("code") != null)
            {
                if (node.SelectSingleNode("code").InnerText != null)
                {
                    sCode = node.SelectSingleNode("code").InnerText;
                }
            }
            // A missing path element leaves the field null, and File.Exists returns false for
            // null, so an absent, empty or nonexistent path makes the language use the main file's
            // reference elements.
            if (sLanguageFilePath == "" || File.Exists(sLanguageFilePath) == false)
            {
                if (list != null)
                {
                    ReadReferences(list);
                }
            }
            else
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(sLanguageFilePath);

                // A separate file replaces the main file's references entirely for this language
                // and must itself contain reference elements carrying this language's tag.
                XmlNodeList buffer = doc.GetElementsByTagName("reference");

                ReadReferences(buffer);
            }
        }

        private void ReadReferences(XmlNodeList list)
        {
            // Throws when the list is empty or sTagName equals the empty string; the exception
            // leaves the constructor and so ReadLanguageFile.
            if (list.Count > 0 && sTagName != "")
            {
                for (int i = 0; i < list.Count; i++)
                {
                    // One reference element serves all languages: it holds an id child and one
                    // child per language tag, e.g.
                    // <reference><id>5</id><de>Hallo</de><en>Hello</en></reference> gives id 5
                    // with "Hallo" for tag "de".
                    List.Add(new LanguageReference(list[i], sTagName));
                }
            }
            else
            {
                throw new Exception("Couldn't read language data. The language file seems to be invalid!");
            }
        }

        public string Name
        {
            get
            {
                return sName;
            }
        }

        public string ShortName
        {
            get
            {
                return sShortName;
            }
        }

        public string TagName
        {
            get
            {
                return sTagName;
            }
        }

        public string Image
        {
            get
            {
                return sImagePath;
            }
        }

        public string Code
        {
            get
            {
                return sCode;
            }
        }

        /// <summary>
        /// Gets the specified reference.
        /// </summary>
        /// <param name="index">Index</param>
        public LanguageReference this[int index]
        {
            get
            {
                return List[index] as LanguageReference;
            }
        }

        public string getTextForID(int id)
        {
            // Linear search: with duplicate ids the first in file order wins, and an unknown id
            // returns the empty string, which LanguageCollection.getTextForID treats as missing.
            for (int i = 0; i < Count; i++)
            {
                if ((List[i] as LanguageReference).ID == id)
                {
                    return (List[i] as LanguageReference).Value;
                }
            }

            return "";
        }
    }

    /// <summary>
    /// One id/text pair for a single language, filled from a reference element.
    /// </summary>
    public class LanguageReference
    {
        /// <summary>
        /// Id of the reference.
        /// </summary>
        private int iID;
        /// <summary>
        /// Value of the reference.
        /// </summary>
        private string sValue;

        /// <summary>
        /// Sets or gets the id of the referenced string.
        /// </summary>
        public int ID
        {
            get
            {
                return iID;
            }
            set
            {
                iID = value;
            }
        }

        /// <summary>
        /// Sets or gets the referenced string.
        /// </summary>
        public string Value
        {
            get
            {
                return sValue;
            }
            set
            {
                sValue = value;
            }
        }

        public LanguageReference()
        {
            iID = 0;
            sValue = "";
        }

        public LanguageReference(XmlNode node, string tagname)
        {
            // The element needs an id child and a child named by the tag name; if one is missing,
            // SelectSingleNode returns null and the InnerText access throws.
            if (node.SelectSingleNode("id").InnerText != null)
            {
                // Parsed as a base-10 integer; non-numeric or out-of-range text throws
                // FormatException or OverflowException.
                iID = Convert.ToInt32(node.SelectSingleNode("id").InnerText, 10);
            }

            if (node.SelectSingleNode(tagname).InnerText != null)
            {
                sValue = node.SelectSingleNode(tagname).InnerText;
            }
        }
    }
}
