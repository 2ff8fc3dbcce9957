/*
 * Checks user input strings field by field against a TypeCode or a maximum length, collecting
 * German error messages in one accumulated text, and percent-encodes text for an email body. The
 * instance methods append through the private Error setter, and their result only says whether any
 * error text is stored. That makes each result depend on earlier calls until GetErrors(true)
 * clears the text. ValidateEmailBody is static and touches no error state.
 */
using System;
using System.Data.SqlClient;

namespace MKValidate
{
    /// <summary>
    /// Helper class to validate values
    /// </summary>
    public class clValidate
    {        
        /// <summary>
        /// Null until the first error is recorded; GetErrors(true) resets it to the empty string.
        /// </summary>
        private string error;

        /// <summary>
        /// Get or sets the current validation error. Different error texts will be separated by <br />.
        /// </summary>
        private string Error
        {
            get { return error; }
            // Setting appends rather than replaces: after "A" and then "B" the value is "A<br
            // />B".
            set
            {
                if (!string.IsNullOrEmpty(error))
                {
                    error += "<br />";
                }
                error += value;
            }
        }

        /// <summary>
        /// Get the current validation error.
        /// </summary>
        /// <param name="clearErrors">Resets the current valdiation error.</param>
        /// <returns>Current error</returns>
        public string GetErrors(bool clearErrors)
        {
            if (clearErrors)
            {
                // Returns the accumulated text and clears it so the next validation round starts
                // clean; the returned value is null if nothing was ever recorded.
                string k = error;
                error = "";
                return k;
            }
            else
            {
                return error;
            }
        }

        /// <summary>
        /// Check if the input is valid.
        /// </summary>
        /// <param name="val">Input</param>
        /// <param name="fieldname">Fieldname</param>
        /// <param name="type">Secified field type</param>
        /// <returns>True = input OK / False = validation error</returns>
        public bool IsUserInputValid(string val, string fieldname, TypeCode type)
        {
            // Null or empty input passes every numeric and date check, while for Char and String a
            // null val throws NullReferenceException.
            switch (type)
            {
                case TypeCode.Char:
                case TypeCode.String:
                    // Rejects any apostrophe, less-than or greater-than sign; all other
                    // characters, including &, pass.
                    if (val.ToLower().IndexOf("'") != -1 || val.ToLower().IndexOf("<") != -1 || val.ToLower().IndexOf(">") != -1)
                    {
                        Error = "Die Eingabe im Feld " + fieldname + " enthält ungültige Zeichen (',&gt,&lt)!";
                    }
                    break;

                case TypeCode.Int16:
                    try
                    {
                        // Parsing only serves to raise an exception; the value is discarded.
                        // Convert follows the current culture, and out-of-range input such as
                        // "70000" for Int16 throws OverflowException, which is caught like a
                        // format error.
                        if (!string.IsNullOrEmpty(val))
                        {
                            Convert.ToInt16(val);
                        }
                    }
                    catch (Exception)
                    {
                        Error = "Die Eingabe im Feld " + fieldname + " ist kein gültige Zahl(16 bit)!";
                    }
                    break;

                case TypeCode.Int32:
                    try
                    {
                        if (!string.IsNullOrEmpty(val))
                        {
                            Convert.ToInt32(val);
                        }
                    }
                    catch (Exception)
                    {
                        Error = "Die Eingabe im Feld " + fieldname + " ist kein gültige Zahl(32 bit)!";
                    }
                    break;

                case TypeCode.Int64:
                    try
                    {
                        if (!string.IsNullOrEmpty(val))
                        {
                            Convert.ToInt64(val);
                        }
                    }
                    catch (Exception)
                    {
                        Error = "Die Eingabe im Feld " + fieldname + " ist kein gültige Zahl(64 bit)!";
                    }
                    break;

                case TypeCode.UInt16:
                    try
                    {
                        if (!string.IsNullOrEmpty(val))
                        {
                            // Negative input such as "-1" is out of range for the unsigned types
                            // and is reported here.
                            Convert.ToUInt16(val);
                        }
                    }
                    catch (Exception)
                    {
                        Error = "Die Eingabe im Feld " + fieldname + " ist kein gültige vorzeichenlose Zahl(16 bit)!";
                    }
                    break;

                case TypeCode.UInt32:
                    try
                    {
                        if (!string.IsNullOrEmpty(val))
                        {
                            Convert.ToUInt32(val);
                        }
                    }
                    catch (Exception)
                    {
                        Error = "Die Eingabe im Feld " + fieldname + " ist kein gültige vorzeichenlose Zahl(32 bit)!";
                    }
                    break;

                case TypeCode.UInt64:
                    try
                    {
                        if (!string.IsNullOrEmpty(val))
                        {
                            Convert.ToUInt64(val);
                        }
                    }
                    catch (Exception)
                    {
                        Error = "Die Eingabe im Feld " + fieldname + " ist kein gültige vorzeichenlose Zahl(64 bit)!";
                    }
                    break;
                case TypeCode.DateTime:
                    try
                    {
                        // The literal "__:__" is accepted like an empty value; anything else must
                        // parse as a date in the current culture.
                        if (!string.IsNullOrEmpty(val) && val != "__:__")
                        {
                            Convert.ToDateTime(val);
                        }
                    }
                    catch (Exception)
                    {
                        Error = "Die Eingabe im Feld " + fieldname + " ist kein gültiges Datum!";
                    }
                    break;
                case TypeCode.Decimal:
                    try
                    {
                        if (!string.IsNullOrEmpty(val))
                        {
                            // Accepted decimal and group separators follow the current culture, so
                            // the same text can be judged differently under another culture.
                            Convert.ToDecimal(val);
                        }
                    }
                    catch (Exception)
                    {
                        Error = "Die Eingabe im Feld " + fieldname + " ist keine gültige Dezimalzahl!";
                    }
                    break;
                case TypeCode.Double:
                    try
                    {
                        if (!string.IsNullOrEmpty(val))
                        {
                            Convert.ToDouble(val);
                        }
                    }
                    catch (Exception)
                    {
                        Error = "Die Eingabe im Feld " + fieldname + " ist keine gültige Zahl!";
                    }
                    break;
                default:
                    // Other type codes are not checked, yet the result still reflects errors
                    // stored earlier.
                    break;
            }

            // True only if no error has been stored by this or any earlier call since the last
            // clearing.
            return string.IsNullOrEmpty(error);
        }

        /// <summary>
        /// Check if the input length is valid.
        /// </summary>
        /// <param name="val">Input</param>
        /// <param name="fieldname">Fieldname</param>
        /// <param name="len">Secified field length</param>
        /// <returns>True = input OK / False = validation error</returns>
        public bool IsLengthValid(string val, string fieldname, int len)
        {
            // The maximum is inclusive: with len 10 a 10-character value passes and an
            // 11-character one fails. A null val throws.
            if (val.Length > len)
            {
                Error = "Die Eingabe im Feld " + fieldname + " ist zu lang, gültig sind maximal " + len + " Zeichen!";
            }

            return string.IsNullOrEmpty(error);
        }

        /// <summary>
        /// Validates the given message body for email.
        /// </summary>
        /// <param name="message">Message body</param>
        /// <returns>Encoded message body</returns>
        public static string ValidateEmailBody(string message)
        {
            // "%" must be encoded first; done later, the "%" of codes already inserted would be
            // encoded again, turning "%20" into "%2520". E.g. "50% off" becomes "50%25%20off".
            message = message.Replace("%", "%25");
            message = message.Replace("&", "%26");
            message = message.Replace("\n", "%0A");
            message = message.Replace("\r", "%0D");
            message = message.Replace(" ", "%20");
            message = message.Replace("!", "%21");
            message = message.Replace("#", "%23");
            message = message.Replace("*", "%2A");
            message = message.Replace("/", "%2F");
            message = message.Replace("<", "%3C");
            message = message.Replace(">", "%3E");
            message = message.Replace("?", "%3F");
            // Umlauts and ß are encoded as single Latin-1 bytes, e.g. "ä" becomes "%E4"; other
            // non-ASCII characters pass through unchanged.
            message = message.Replace("ä", "%E4");
            message = message.Replace("Ä", "%C4");
            message = message.Replace("ü", "%FC");
            message = message.Replace("Ü", "%DC");
            message = message.Replace("ö", "%F6");
            message = message.Replace("Ö", "%D6");
            message = message.Replace("ß", "%DF");

            return message;
        }       
    }
}
