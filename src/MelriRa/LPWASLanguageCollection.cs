/*
 * Turns error keys into localized messages through LanguageCollection. ReadLanguageFile loads the
 * language file named in the app config. The getErrorText overloads fill missing parameters with
 * empty strings and end in a five-argument version. That version lower-cases the key, fetches the
 * text for a fixed id in the requested language, and replaces the placeholders (1), (2) and (3)
 * with the parameters. Unknown keys return an empty string.
 */
using System;
using MKLanguageCollection;
using PelteLin.NET;

namespace MelriRa
{
    public class LPWASLanguageCollection : LanguageCollection
    {
        /// <summary>
        /// Falls back to the relative path languages\langConfig.xml when no languagefile setting is
        /// found.
        /// </summary>
        public static void ReadLanguageFile()
        {
            string filename = SWUtil.getAppConfig("languagefile", 
                                                  "languages\\langConfig.xml", 
                                                  true);
            LanguageCollection.ReadLanguageFile(filename);
        }

        #region public

        /// <summary>
        /// Each shorter overload adds one empty parameter. For example, getErrorText(lang,
        /// "too.long", "Name") replaces (2) with nothing.
        /// </summary>
        public static string getErrorText(string language, string errortext)
        {
            return getErrorText(language, errortext, "");
        }

        public static string getErrorText(string language, string errortext, string param1)
        {
            return getErrorText(language, errortext, param1, "");
        }

        public static string getErrorText(string language, string errortext, string param1, string param2)
        {
            return getErrorText(language, errortext, param1, param2, "");
        }

        /// <summary>
        /// errortext must not be null, since ToLower is called on it. Lower-casing makes matching
        /// case-insensitive, so "Save.Failed" finds save.failed.
        /// </summary>
        public static string getErrorText(string language, string errortext, string param1, string param2, string param3)
        {
            string retVal = "";
            string temp = "";
            string errortext_lower = errortext.ToLower();

            switch (errortext_lower)
            {
                case "must.be.greater.then":
                    {
                        temp = LanguageCollection.getTextForID(language, 335);
                        // Placeholders are replaced in order, so a param1 containing "(2)" would
                        // itself be replaced in the next step.
                        temp = temp.Replace("(1)", param1);
                        retVal = temp.Replace("(2)", param2);
                        break;
                    }
                case "must.be.smaller.then":
                    {
                        temp = LanguageCollection.getTextForID(language, 628);
                        temp = temp.Replace("(1)", param1);
                        retVal = temp.Replace("(2)", param2);
                        break;
                    }
                case "wrong.type":
                    {
                        temp = LanguageCollection.getTextForID(language, 58);
                        temp = temp.Replace("(1)", param1);
                        retVal = temp.Replace("(2)", param2);
                        break;
                    }
                case "wrong.type.and.length":
                    {
                        // The only keys that use param3 are this one, delete.failed and
                        // invalid.range.
                        temp = LanguageCollection.getTextForID(language, 483);
                        temp = temp.Replace("(1)", param1);
                        temp = temp.Replace("(2)", param2);
                        retVal = temp.Replace("(3)", param3);
                        break;
                    }
                case "wrong.type.extended":
                    {
                        temp = LanguageCollection.getTextForID(language, 168);
                        temp = temp.Replace("(1)", param1);
                        retVal = temp.Replace("(2)", param2);
                        break;
                    }
                case "select.first":
                    {
                        temp = LanguageCollection.getTextForID(language, 63);
                        retVal = temp.Replace("(1)", param1);
                        break;
                    }
                case "specify.field":
                    {
                        temp = LanguageCollection.getTextForID(language, 43);
                        retVal = temp.Replace("(1)", param1);
                        break;
                    }
                case "delete.failed":
                    {
                        temp = LanguageCollection.getTextForID(language, 235);
                        // An empty param1 removes (1) entirely; otherwise param1 goes in with a
                        // leading space, so "user" becomes " user".
                        if (param1 == "")
                        {
                            temp = temp.Replace("(1)", "");
                        }
                        else
                        {
                            temp = temp.Replace("(1)", " " + param1);
                        }
                        temp = temp.Replace("(2)", param2);
                        retVal = temp.Replace("(3)", param3);
                        break;
                    }
                case "no.valid.email.address":
                    {
                        // Keys like this take no parameters; the stored text is returned as it is.
                        retVal = LanguageCollection.getTextForID(language, 261);
                        break;
                    }
                case "save.failed":
                    {
                        retVal = LanguageCollection.getTextForID(language, 127);
                        break;
                    }
                case "no.occurances.allowed":
                    {
                        retVal = LanguageCollection.getTextForID(language, 175);
                        break;
                    }
                case "increase.tries.failed":
                    {
                        retVal = LanguageCollection.getTextForID(language, 177);
                        break;
                    }
                case "insert.failed":
                    {
                        temp = LanguageCollection.getTextForID(language, 176);
                        retVal = temp.Replace("(1)", param1);
                        break;
                    }
                case "already.exists":
                    {
                        temp = LanguageCollection.getTextForID(language, 652);
                        retVal = temp.Replace("(1)", param1);
                        break;
                    }
                case "too.long":
                    {
                        temp = LanguageCollection.getTextForID(language, 154);
                        temp = temp.Replace("(1)", param1);
                        retVal = temp.Replace("(2)", param2);
                        break;
                    }
                case "invalid.range":
                    {
                        temp = LanguageCollection.getTextForID(language, 219);
                        temp = temp.Replace("(1)", param1);
                        temp = temp.Replace("(2)", param2);
                        retVal = temp.Replace("(3)", param3);
                        break;
                    }
                case "unique.activation":
                    {
                        retVal = LanguageCollection.getTextForID(language, 20);
                        break;
                    }
                case "requests.exhausted":
                    {
                        // The only case not taken from the language file: a fixed English
                        // sentence, whatever the language, with param1 and param2 inserted
                        // directly.
                        retVal = "The maximum number of requests per " + param1 + " has been reached. Next request is available at " + param2 + ".";
                        break;
                    }
                case "unexpected.error":
                    {
                        retVal = LanguageCollection.getTextForID(language, 348);
                        break;
                    }
            }

            // Empty for any key not listed in the switch.
            return retVal;
        }

        #endregion
    }


}
