/*
 * Static helpers shared by the library: reading "key=value;" parameter strings, writing and
 * parsing dates as SQL Server expressions and ISO text, reading settings from the application
 * configuration with a logged fallback to defaults, and string, path and hex conversions. A second
 * group builds short alphanumeric tickets. A timestamp is written as nine base-62 digits, random
 * digits are woven in, and every character is shifted by a key. Unscrambling decodes with the same
 * key, picks the original positions back out and rebuilds the DateTime. The only shared state is
 * the static logger, and scrambling and unscrambling must agree on key and number of added
 * characters, which getTicket and isTicketValid both fix at 12.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Configuration;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Security.Cryptography;

using log4net;
using System.Reflection;

namespace PelteLin.NET
{
    /// <summary>
    /// Holds only static members and no data besides the logger, so calls depend on each other only
    /// where a scrambled value must be read back with the same key and added-character count.
    /// </summary>
    public class SWUtil
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #region Stringparameter-Extraktion
        /// <summary>
        /// Searches for the paramKey in a "key=value;another_value:50" format paramString and returns the value,
        /// eg. calling extractParamValue("height=3;width=200;", "width") returns "200",
        /// while extractParamValue("height=3;width=200;", "depth") returns ""
        /// </summary>
        /// <param name="paramString"></param>
        /// <param name="paramKey"></param>
        /// <returns></returns>
        public static string extractParamValue(string paramString, string paramKey)
        {
            string[] arr, parts;
            string result;

            // Entries are split at ';' and again at '=', and only the text between the first and
            // second '=' is returned, so "a=b=c" yields "b". A null paramString throws here.
            arr = paramString.Split(new char[] { ';' });
            foreach (string s in arr)
            {
                parts = s.Split(new char[] { '=' });
                // The key match ignores case, and the first matching entry wins. An entry without
                // '=' has a single part and is skipped, so a bare "width" never matches.
                if ((string.Compare(parts[0], paramKey, true) == 0) && (parts.GetLength(0) > 1))
                {
                    result = parts[1];
                    return result;
                }
            }
            return "";
        }
        #endregion

        #region Zeitstempel-Auslieferung
        /// <summary>
        /// returns a DateTime string formatted as "yyyy-mm-dd hh:mi:ss" suitable for 
        /// MS SQL Server (ODBC canonical style 20)
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static string getDateTimeToMSSQLStr(System.DateTime dt)
        {
            // Parts are not zero-padded, so month 3 becomes "3". The result is a SQL expression
            // that wraps the literal in convert(..., 20) so SQL Server reads it as yyyy-mm-dd
            // hh:mi:ss. Milliseconds are dropped.
            return "convert(datetime, '" + dt.Year.ToString() + "-" + dt.Month.ToString() + "-" + dt.Day.ToString() +
                " " + dt.Hour.ToString() + ":" + dt.Minute.ToString() + ":" + dt.Second.ToString() +
                "', 20)";
        }
        /// <summary>
        /// returns a date string formatted as "yyyy.mm.dd" suitable for 
        /// MS SQL Server (ANSI style 102)
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static string getDateToMSSQLStr(System.DateTime dt)
        {
            // Only the date is emitted, again unpadded, and converted with style 102 (yyyy.mm.dd),
            // so the time of day is lost.
            return "convert(datetime, '" + dt.Year.ToString() + "." + dt.Month.ToString() + "." + dt.Day.ToString() +
                "', 102)";
        }


        /// <summary>
        /// returns a DateTime string formatted as "yyyy-MM-dd HH:mm:ss"
        /// (ISO 8601 format)
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static string getDateTimeToISOStr(System.DateTime dt)
        {
            // Unlike the SQL helpers, every part is zero-padded through intTo0Str. A blank
            // separates date and time, a form parseISO accepts through "yyyy-MM-dd HH:mm:ss".
            // Milliseconds and the DateTime kind are not kept.
            return intTo0Str(dt.Year, 4) + "-" + intTo0Str(dt.Month, 2) + "-" + intTo0Str(dt.Day, 2) + " " 
                + intTo0Str(dt.Hour, 2) + ":" + intTo0Str(dt.Minute, 2) + ":" + intTo0Str(dt.Second, 2);
        }

        /// <summary>
        /// Extracts DateTime from an ISO formatted date string (ISO 8601)
        /// </summary>
        /// <param name="input">ISO formatted date string</param>
        /// <returns></returns>
        public static System.DateTime parseISO(string input)
        {
            // All formats are tried against the invariant culture. Those with zz or zzz take an
            // offset, and with DateTimeStyles.None such a value comes back converted to local
            // time. The time-only formats give the current date with that time.
            string[] formats = new string[]{
                "yyyy-MM-ddTHH:mm:sszzz",
                "yyyy-MM-ddTHH:mm:sszz",
                "yyyy-MM-dd HH:mm:ss zzz",
                "yyyy-MM-dd HH:mm:ss zz",
                "yyyy-MM-dd HH:mm:ss",
                "yyyy-MM-dd HH:mm",
                "yyyyMMddHHmmsszz",
                "yyyyMMddHHmmss",
                "yyyyMMdd",
                "yyyy-MM-dd",
                "HH:mm:ss",
                "HH:mm"};
            System.DateTime result;
            // Input that matches none of the formats, including null or text with extra
            // characters, makes TryParseExact return false, and a plain Exception is thrown
            // instead of returning a default.
            if (System.DateTime.TryParseExact(input, formats,
                System.Globalization.CultureInfo.InvariantCulture,
                System.Globalization.DateTimeStyles.None, out result))
                return result;
            else
                throw new System.Exception("date string is not valid");
        }

        /// <summary>
        /// Indicates if a string is an ISO date
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static bool isISODate(string s)
        {
            // Answers by attempting the full parse and swallowing the exception, so it accepts
            // exactly what parseISO accepts.
            bool b = false;
            try
            {
                parseISO(s);
                b = true;
            }
            catch
            {
                b = false;
            }

            return b;
        }

        public static System.DateTime getDateTimeFromISOString(string isostring)
        {
            // Same parse as parseISO, but any failure maps to DateTime.MinValue, which callers can
            // test for instead of catching.
            DateTime result = DateTime.MinValue;
            try
            {
                result = SWUtil.parseISO(isostring);
            }
            catch
            {
                result = DateTime.MinValue;
            }
            return result;
        }
        #endregion

        #region Boolean-Abfragen
        public static bool isStrYes(string s)
        {
            // Null and empty become "", and the comparison runs after trimming and lower-casing,
            // so " TRUE " counts as yes.
            s = string.IsNullOrEmpty(s) ? "" : s.Trim().ToLower();
            return (s.Equals("yes") || s.Equals("1") || s.Equals("y") || s.Equals("t") || s.Equals("true") || s.Equals("on"));
        }

        public static bool isStrNo(string s)
        {
            s = string.IsNullOrEmpty(s) ? "" : s.Trim().ToLower();
            // A value such as "maybe" or "" is neither yes nor no, so isStrYes returning false
            // does not imply that isStrNo returns true.
            return (s.Equals("no") || s.Equals("0") || s.Equals("n") || s.Equals("f") || s.Equals("false") || s.Equals("off"));
        }
        #endregion

        #region Laden/Auslesen von Konfigurationen
        public static string getConfig(string section, string entry, string def)
        {
            string s = "";
            try
            {
                log.Debug("getConfig('" + section + "', '" + entry + "', default is '" + def + "')...");
                // The section is read through ConfigurationSettings and cast to
                // NameValueCollection. A missing section yields null, so the indexer below throws.
                // A section of another type fails the cast. Both cases land in the catch and
                // return def.
                System.Collections.Specialized.NameValueCollection dictsection = (System.Collections.Specialized.NameValueCollection)
                    ConfigurationSettings.GetConfig(section);
                // A missing entry gives null and falls back to def. An entry present with an empty
                // value is returned as "", whereas getAppConfig treats an empty value as missing.
                s = dictsection[entry] ?? def;
            }
            catch (Exception e)
            {
                log.Warn("getConfig failed, using default '" + def + "'", e);
                s = def;
            }
            return s;
        }

        public static string getAppConfig(string entry, string def)
        {
            // Same lookup without putting the base directory in front of the default.
            return getAppConfig(entry, def, false);
        }

        public static string getAppConfig(string entry, string def, bool addBaseDir2Default)
        {
            string s = "";
            try
            {
                log.Debug("getAppConfig('" + entry + "', default is '" + def + "')...");
                s = ConfigurationManager.AppSettings[entry];
                // The base directory goes only in front of the default, and fitPath ensures a
                // separator between them. A configured value is returned as written, so def "logs"
                // turns into the base directory plus "\logs" only when the entry is absent or
                // empty.
                if (addBaseDir2Default)
                {
                    def = PelteLin.NET.SWUtil.fitPath(System.Threading.Thread.GetDomain().BaseDirectory) + def;
                }
                // AppSettings yields null for an absent key, and an empty value is treated the
                // same way, both giving the default.
                if (string.IsNullOrEmpty(s))
                {
                    s = def;
                }
            }
            catch (Exception e)
            {
                log.Warn("getAppConfig failed, using default '" + def + "'", e);
                s = def;
            }
            return s;
        }

        public static int getAppConfig(string entry, int def)
        {
            int retval;
            try
            {
                log.Debug("getAppConfig('" + entry + "', default is '" + Convert.ToString(def) + "')...");
                string s = ConfigurationManager.AppSettings[entry];
                // A missing or empty entry returns def without attempting a conversion.
                if (string.IsNullOrEmpty(s))
                {
                    retval = def;
                }
                else
                {
                    // Convert.ToInt32 throws on text such as "12x" or on numbers beyond the int
                    // range. The catch logs a warning and returns def.
                    retval = Convert.ToInt32(s);
                }
            }
            catch (Exception e)
            {
                log.Warn("getAppConfig failed, using default '" + Convert.ToString(def) + "'", e);
                retval = def;
            }
            return retval;
        }
        public static string getConnectionString(string entry, string def)
        {
            string s = "";
            try
            {
                log.Debug("getConnectionString('" + entry + "', default is '" + def + "')...");
                // ConnectionStrings returns null for an unknown name, so reading .ConnectionString
                // throws and the catch returns def with a warning. The null check below covers
                // only an entry whose string itself is null.
                s = ConfigurationManager.ConnectionStrings[entry].ConnectionString;
                if (s == null)
                {
                    s = def;
                }
            }
            catch (Exception e)
            {
                log.Warn("getConnectionString failed, using default '" + def + "'", e);
                s = def;
            }
            return s;
        }

        #endregion

        #region  pfad- string-, int-formatierung
        public static string fitPath(string inpath)
        {
            string s = inpath;
            // Appends a backslash unless the path already ends in a backslash or forward slash, so
            // "data" becomes "data\" and "a/" stays as it is. A null path throws.
            if (!s.EndsWith("\\") && !s.EndsWith("/"))
            {
                s += "\\";
            }
            return s;
        }

        /// <summary>
        /// fills a string with c up to iMaxLen chars
        /// result: cccxxxxxxx, if onFront=true
        /// xxxxxxxccc, if onFront=false
        /// </summary>
        /// <param name="s"></param>
        /// <param name="c"></param>
        /// <param name="iMaxLen"></param>
        /// <param name="onFront"></param>
        /// <returns></returns>
        public static string fillString(string s, char c, int iMaxLen, bool onFront)
        {
            string result = s;
            // The loop runs iMaxLen - s.Length times, so fillString("7", '0', 3, true) gives
            // "007". A string already at or above iMaxLen is returned unchanged and is never
            // shortened.
            for (int i = s.Length; i < iMaxLen; i++)
            {
                if (onFront)
                {
                    result = c + result;
                }
                else
                {
                    result = result + c;
                }
            }
            return result;
        }
        #endregion

        #region functions for shortening ticket dates
        /// <summary>
        /// Maps one character to its base-62 digit: '0'-'9' become 0-9, 'a'-'z' become 10-35,
        /// 'A'-'Z' become 36-61, and everything else becomes -1. This order is the digit alphabet
        /// shared by every encoder below.
        /// </summary>
        public static int getNrOf09azAZ(char c)
        {
            int i = -1;
            if ((c>='0')&&(c<='9'))
            {
                i = c - '0';
                return i;
            }
            else if ((c >= 'a') && (c <= 'z'))
            {
                i = c - 'a' + 10;
                return i;
            }
            else if ((c >= 'A') && (c <= 'Z'))
            {
                i = c - 'A' + 36;
                return i;
            }
            return i;
        }
        /// <summary>
        /// Inverse of getNrOf09azAZ. Digits outside 0-61, including -1, come back as '0'.
        /// </summary>
        public static char get09azAZChar(int iDigit)
        {
            char c = '0';
            if ((iDigit >= 0)&&((iDigit<=9)))
            {
                c = (char)('0'+iDigit);
                return c;
            }
            else if ((iDigit >= 10) && ((iDigit <= 35)))
            {
                c = (char)('a'+iDigit-10);
                return c;
            }
            else if ((iDigit >= 36) && ((iDigit <= 61)))
            {
                c = (char)('A' + iDigit - 36);
                return c;
            }
            return c;
        }

        public static string getLongIntAs09azAZ(long lValue, int iLen)
        {
            string retval = "";

            int power = 0;
            long ldiv;

            // Counts how many base-62 digits lValue needs, stopping at the first power where
            // lValue / 62^power is below 62. For 2000: 2000/1 is at least 62, 2000/62 = 32 is
            // below 62, so power ends at 2.
            do
            {
                // calculate the base power
                long pwr = (long)(Math.Pow(62, power));

                // divide
                ldiv = lValue / pwr;

                // count power
                power++;
            } while (ldiv >= 62);

            // for loop starts at highest power until least power
            for (int i = power-1; i >= 0; i--)
            {
                // Digits are produced from the highest power down. For 2000 the 62s digit is 32
                // ('w'), leaving 2000 - 1984 = 16, and the units digit is 16 ('g'), giving "wg".
                long pwr = (long)(Math.Pow(62, i));

                // divide
                int rest = (int)(lValue / pwr);

                retval = retval + get09azAZChar(rest);

                // subtract from lValue the divided value
                lValue = lValue - pwr * rest;
            }
            // A longer result keeps only its last iLen digits, the low-order part. Two digits hold
            // at most 3843 (62*62-1).
            if (retval.Length > iLen)
            {
                retval = retval.Substring(retval.Length-iLen, iLen);
            }
            // A shorter result is left-padded with '0', the zero digit, so the value is unchanged
            // and the output always has exactly iLen characters.
            if (retval.Length < iLen)
            {
                retval = SWUtil.fillString("", '0', iLen - retval.Length, true) + retval;
            }

            return retval;
        }

        public static long get09azAZAsLongInt(string s09azAZ)
        {
            long add = 0;
            long i = 1;
            // Only the last six characters are read: k is Length-5, floored at 1, and j walks from
            // the last character back to k. Each digit is weighted by 62 to the power of its
            // position from the right, so "wg" gives 16 + 32*62 = 2000. An empty string gives 0,
            // and a character outside the alphabet contributes -1 times its weight.
            int k = s09azAZ.Length - 5;
            if (k < 1)
            {
                k = 1;
            }
            for (int j = s09azAZ.Length; j >= k; j--)
            {
                int n = getNrOf09azAZ(s09azAZ[j-1]);
                add = add + n * i;
                i *= 62;
            }

            return add;
        }

        public static string fit09azAZ(string sCode)
        {
            string sFit = "";
            // Keeps only 0-9, a-z and A-Z, so punctuation in a key has no effect: "ab-12" becomes
            // "ab12".
            for (int i = 0; i < sCode.Length; i++)
            {
                if (getNrOf09azAZ(sCode[i]) >= 0)
                {
                    sFit += sCode[i];
                }
            }
            return sFit;
        }
        /// <summary>
        /// use alphanumerical code to encode supporting chars - 09azAZ only
        /// </summary>
        /// <param name="sString"></param>
        /// <param name="sCode"></param>
        /// <returns></returns>
        public static string encode09azAZ(string sString, string sCode)
        {
            string sEncoded = "";
            sCode = fit09azAZ(sCode);
            // By operator precedence this is Length - (5 % Length) - 1. A 23-character key starts
            // at index 17 and a 3-character key at index 0. A key with no alphanumeric character
            // leaves Length 0, and the modulo throws DivideByZeroException.
            int iCode = sCode.Length - 5 % sCode.Length - 1 ;
            int nString, nCode;
            for (int i = 0; i < sString.Length; i++)
            {
                nString = getNrOf09azAZ(sString[i]);
                nCode = getNrOf09azAZ(sCode[iCode]);
                // Each text digit is shifted by the digit of the current key character, modulo 62:
                // 'b' (11) with key 'Z' (61) gives 72 % 62 = 10, which is 'a'. Characters outside
                // the alphabet count as -1 before the shift and do not map back.
                int numbr = nString + nCode;
                numbr = numbr % 62;

                sEncoded = sEncoded + get09azAZChar(numbr);

                // The key is walked backwards and wraps from -1 to its last index. Encode and
                // decode stay in step as long as both start from the same key.
                iCode--;
                if (iCode < 0)
                {
                    iCode = sCode.Length+iCode;
                }
            }

            return sEncoded;
        }

        /// <summary>
        /// use alphanumderical code to decode supporting chars - 09azAZ only
        /// </summary>
        /// <param name="sEncoded"></param>
        /// <param name="sCode"></param>
        /// <returns></returns>
        public static string decode09azAZ(string sEncoded, string sCode)
        {
            string sDecoded = "";
            sCode = fit09azAZ(sCode);
            // Same start index and backward walk as encode09azAZ, so each position subtracts
            // exactly the key digit that was added there.
            int iCode = sCode.Length - 5 % sCode.Length - 1;

            int nEncoded, nCode;
            for (int i = 0; i < sEncoded.Length; i++)
            {
                nEncoded = getNrOf09azAZ(sEncoded[i]);
                nCode = getNrOf09azAZ(sCode[iCode]);

                int numbr = nEncoded-nCode;
                // Adds 62 back on underflow, undoing the modulo of encode: 'a' (10) minus 'Z' (61)
                // is -51, which becomes 11, 'b'.
                if (numbr < 0) numbr += 62;

                sDecoded = sDecoded + get09azAZChar(numbr);
                iCode--;
                if (iCode < 0)
                {
                    iCode = sCode.Length + iCode;
                }
            }

            return sDecoded;
        }


        /// <summary>
        /// merges two strings together by putting the shorter one into the longer one
        /// </summary>
        /// <param name="sMain"></param>
        /// <param name="sAdd"></param>
        private static string mergeStrings(string sMain, string sAdd)
        {
            string sRet = "";
            string sGr=""; // group of more chars - main string
            string sKl=""; // few chars - add string
            string sRst = "";

            // The longer string becomes the frame and the shorter one is inserted into it, so the
            // roles swap when sAdd is longer. getValidFromMerged rebuilds the same layout from the
            // two lengths, so the main characters can still be found.
            if (sMain.Length > sAdd.Length)
            {
                sGr = sMain;
                sKl = sAdd;
                sRst = "";
            }
            else if (sMain.Length < sAdd.Length)
            {
                sGr = sAdd;
                sKl = sMain;
                sRst = "";
            }
            else
            {
                // With equal lengths the last character of sAdd is split off into sRst and
                // appended at the very end, leaving one fewer character to interleave.
                sGr = sMain;
                sKl = sAdd.Substring(0,sAdd.Length-1);
                sRst = sAdd.Substring(sAdd.Length-1, 1);
            }
            if (sKl.Equals(""))
            {
                // With nothing to insert, the result is just the frame followed by any split-off
                // last character.
                sRet = sGr + sRst;
            }
            else
            {
                // One inserted character follows every iStp frame characters: "abcdef" with "XY"
                // gives iStp = 6/3 = 2 and "abXcdYef". Because the inserted string is shorter than
                // the frame, iStp is at least 1.
                int iStp = sGr.Length / (sKl.Length + 1);
                int iCount = 0;
                int iKlo = 0;
                for (int i = 0; i < sGr.Length; i++)
                {
                     
                        sRet += sGr[i];
                        iCount++;
                        if (iCount >= iStp)
                        {
                            if (iKlo < sKl.Length)
                            {
                                sRet += sKl[iKlo];
                                iCount = 0;
                                iKlo++;
                            }
                        }

                }
                if (!sRst.Equals(""))
                {
                    sRet += sRst;
                }
            }

            return sRet;
        }

        /// <summary>
        /// Unlike mergeStrings, sMain stays the frame even when sAdd is longer, so the timestamp
        /// digits keep their order and positions relative to each other.
        /// </summary>
        private static string mergeStringsForScrambleTimestamp(string sMain, string sAdd)
        {
            string sRet = "";
            if (sAdd.Equals(""))
            {
                sRet = sMain;
            }
            else
            {
                if (sAdd.Length < sMain.Length)
                {
                    int iStp = sMain.Length / (sAdd.Length+1);
                    int iCount = 0;
                    int iKlo = 0;

                    for (int i = 0; i < sMain.Length; i++)
                    {

                        sRet += sMain[i];
                        iCount++;
                        if (iCount >= iStp)
                        {
                            if (iKlo < sAdd.Length)
                            {
                                sRet += sAdd[iKlo];
                                iCount = 0;
                                iKlo++;
                            }
                        }

                    }
                }
                else
                {
                    // When sAdd is not shorter than sMain, the first sMain.Length-1 added
                    // characters go in first, one after each main character, and the rest are
                    // merged into that longer result. For 9 digits and 12 added characters, the
                    // first pass inserts 8 into 9 (iStp 9/9 = 1) giving 17, and the second inserts
                    // the last 4 with iStp 17/5 = 3, giving 21.
                    sRet=mergeStringsForScrambleTimestamp(sMain, sAdd.Substring(0,sMain.Length-1));
                    sRet=mergeStringsForScrambleTimestamp(sRet, sAdd.Substring(sMain.Length-1, sAdd.Length-sMain.Length+1));
                }
            }

            return sRet;
        }

        /// <summary>
        /// returns the original string from the sAll string, taking the positions the original chars got from mergeStrings
        /// </summary>
        /// <param name="sAll"></param>
        /// <param name="iOrgLen"></param>
        /// <param name="iAddchars"></param>
        /// <returns></returns>
        private static string getValidFromMerged(string sAll, int iOrgLen, int iAddchars)
        {
            string sRet = "";
            // Merges iOrgLen 'A' markers with iAddchars 'B' markers through the same mergeStrings,
            // so every 'A' lands exactly where an original character did. Characters at 'B'
            // positions are the random ones and are skipped.
            string sFrom = mergeStrings(SWUtil.fillString("", 'A',iOrgLen, true), SWUtil.fillString("", 'B', iAddchars, true));
            // A length mismatch, as from a wrong iAddchars, returns "" instead of picking
            // characters.
            if (sAll.Length == sFrom.Length)
            {
                for (int i = 0; i < sFrom.Length; i++)
                {
                    if (sFrom[i].Equals('A'))
                    {
                        sRet += sAll[i];
                    }
                }
            }

            return sRet;
        }

        private static string getValidFromMergedForScrambleTimestamp(string sAll, int iOrgLen, int iAddchars)
        {
            string sRet = "";
            // Same marker technique, but with the timestamp merge, whose layout differs from
            // mergeStrings once the added string is not shorter than the frame.
            string sFrom = mergeStringsForScrambleTimestamp(SWUtil.fillString("", 'A', iOrgLen, true), SWUtil.fillString("", 'B', iAddchars, true));
            if (sAll.Length == sFrom.Length)
            {
                for (int i = 0; i < sFrom.Length; i++)
                {
                    if (sFrom[i].Equals('A'))
                    {
                        sRet += sAll[i];
                    }
                }
            }

            return sRet;
        }

        private static int nextRandom62(RandomNumberGenerator rng)
        {
            byte[] b = new byte[1];
            do
            {
                rng.GetBytes(b);
            } while (b[0] >= 248);
            return b[0] % 62;
        }

        public static string scrambleTimestamp(DateTime dt, string sKey, int iAddchars)
        {
            string sRet = "";
            RandomNumberGenerator rdm = RandomNumberGenerator.Create();
            string sAdd = "";
            // iAddchars random digits are drawn, so the same timestamp scrambles to a different
            // string on each call.
            for (int i = 0; i < iAddchars; i++)
            {
                sAdd += SWUtil.get09azAZChar(nextRandom62(rdm));
            }
            // Nine digits in fixed order: second, day and month with one digit each, millisecond
            // with two, hour with one, year with two (all digits kept only below 3844), minute
            // with one. unscrambleTimestamp reads them back at these offsets.
            sRet += getLongIntAs09azAZ(dt.Second, 1);
            sRet += getLongIntAs09azAZ(dt.Day, 1);
            sRet += getLongIntAs09azAZ(dt.Month, 1);
            sRet += getLongIntAs09azAZ(dt.Millisecond, 2);
            sRet += getLongIntAs09azAZ(dt.Hour, 1);
            sRet += getLongIntAs09azAZ(dt.Year, 2);
            sRet += getLongIntAs09azAZ(dt.Minute, 1);
            // Random characters are woven in first, then the whole string is shifted with the key,
            // giving a result of 9 + iAddchars characters.
            sRet = mergeStringsForScrambleTimestamp(sRet, sAdd);
            sRet = encode09azAZ(sRet, sKey);

            return sRet;
        }

        public static string scrambleText(string text, string sKey, int iAddchars)
        {
            string sRet = "";
            RandomNumberGenerator rdm = RandomNumberGenerator.Create();
            // Empty text returns "" at once, since mergeStrings cannot split the last character
            // off two empty strings.
            if (!text.Equals(""))
            {
                string sAdd = "";
                for (int i = 0; i < iAddchars; i++)
                {
                    sAdd += SWUtil.get09azAZChar(nextRandom62(rdm));
                }
                sRet += text;
                // For text shorter than iAddchars, the random characters become the frame, and
                // only unscrambleText with the same iAddchars finds the text again.
                sRet = mergeStrings(sRet, sAdd);
                sRet = encode09azAZ(sRet, sKey);
            }

            return sRet;
        }

        public static string unscrambleText(string sScrambled, string sKey, int iAddchars)
        {
            try
            {
                if (!sScrambled.Equals(""))
                {
                    string s = decode09azAZ(sScrambled, sKey);
                    // The original length is taken as the scrambled length minus iAddchars, so key
                    // and iAddchars must equal those used to scramble. A mismatch yields "" or
                    // other text, and any exception, such as a key without alphanumeric
                    // characters, also gives "".
                    s = SWUtil.getValidFromMerged(s, sScrambled.Length - iAddchars, iAddchars);
                    return s;
                }
                else return "";
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// overloaded method, scrambles one text with the default key, adding 9 random chars
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static string scrambleText(string text)
        {
            // Uses a fixed built-in key and 9 added characters. unscrambleText(string) uses the
            // same pair, so the two overloads read each other's output.
            return scrambleText(text, "REPLACEWITHSCRAMBLEKEY0", 9);
        }

        /// <summary>
        /// overloaded method
        /// </summary>
        /// <param name="sScrambled"></param>
        /// <returns></returns>
        public static string unscrambleText(string sScrambled)
        {
            return unscrambleText(sScrambled, "REPLACEWITHSCRAMBLEKEY0", 9);
        }

        public static DateTime unscrambleTimestamp(string sScrambled, string sKey, int iAddchars)
        {
            // new DateTime(0), the earliest representable DateTime, is what every failure returns.
            DateTime dt = new DateTime(0);
            try
            {
                string s = decode09azAZ(sScrambled, sKey);
                // 9 is the fixed digit count written by scrambleTimestamp, and iAddchars must be
                // the count used there.
                s = SWUtil.getValidFromMergedForScrambleTimestamp(s, 9, iAddchars);
                // Offsets follow the scrambleTimestamp order. An out-of-range part such as month
                // 13, or the "" from a length mismatch, throws and is mapped to DateTime(0) below.
                int Second = (int)SWUtil.get09azAZAsLongInt(s.Substring(0, 1));
                int Day = (int)SWUtil.get09azAZAsLongInt(s.Substring(1, 1));
                int Month = (int)SWUtil.get09azAZAsLongInt(s.Substring(2, 1));
                int Millisecond = (int)SWUtil.get09azAZAsLongInt(s.Substring(3, 2));
                int Hour = (int)SWUtil.get09azAZAsLongInt(s.Substring(5, 1));
                int Year = (int)SWUtil.get09azAZAsLongInt(s.Substring(6, 2));
                int Minute = (int)SWUtil.get09azAZAsLongInt(s.Substring(8, 1));
                // The kind is Unspecified, even though getTicket stores a UTC time.
                dt = new DateTime(Year, Month, Day, Hour, Minute, Second, Millisecond);
            }
            catch
            {
                dt = new DateTime(0);
            }
            return dt;
        }

        public static bool isTicketValid(string ticket, string key, int ticketValidMinutes)
        {
            bool b = false;
            try
            {
                // 12 must match getTicket. An unreadable ticket yields DateTime(0), which falls
                // outside the window, so the ticket fails.
                DateTime dt = SWUtil.unscrambleTimestamp(ticket, key, 12);
                DateTime dtnow = System.DateTime.Now.ToUniversalTime();
                // The window is symmetric around the current UTC time. With ticketValidMinutes =
                // 5, timestamps from 5 minutes before to 5 minutes after now pass, including ones
                // slightly in the future.
                b = ((dtnow.AddMinutes(-ticketValidMinutes) <= dt) && (dtnow.AddMinutes(ticketValidMinutes) >= dt));
                if (!b)
                {
                    PelteLin.NET.SWUtil.log.Debug("Ticket invalid: Ticket is '" + ticket + "', " + dt.ToString() + " vs " + dtnow.ToString() + ", alloweddiff " + ticketValidMinutes);
                }
            }
            catch (Exception ex)
            {
                PelteLin.NET.SWUtil.log.Error("isTicketValid failed.", ex);
                b = false;
            }
            return b;
        }

        /// <summary>
        /// gets a ticket consisting of an encrypted UTC timestamp merged with 12 random chars
        /// </summary>
        /// <returns></returns>
        public static string getTicket(string key)
        {
            // The current UTC time plus 12 random characters gives a 21-character ticket, which
            // isTicketValid accepts with the same key while it lies within the allowed window.
            string tic = SWUtil.scrambleTimestamp(DateTime.Now.ToUniversalTime(), key, 12);
            return tic;
        }
        #endregion

        #region split-methods and other String-funcs
        public static string intTo0Str(int i, int iLen)
        {
            string s = i.ToString();
            s = s.Trim();
            // Pads with leading zeros up to iLen and never shortens: (7, 2) gives "07", and (123,
            // 2) gives "123".
            while (s.Length < iLen)
            {
                s = "0" + s;
            }
            return s;
        }


        public static string getNthSubstrDelimitedBy(string theString, string delimiter, int n)
        {
            string retval="";

            int firstIdx = 0;

            // n is 1-based: ("a;b;c", ";", 2) gives "b", 3 gives "c" because the last piece needs
            // no trailing delimiter, and 4 gives "". An n of 0 or less skips the loop and returns
            // "".
            for (int j = 0; j < n; j++)
            {
                int secondIdx = theString.IndexOf(delimiter, firstIdx);
                if (secondIdx >= 0)
                {
                    if (j+1==n)
                    {
                        retval = theString.Substring(firstIdx, secondIdx-firstIdx);
                        break;
                    }
                    else
                    {
                        firstIdx = secondIdx + delimiter.Length;
                    }
                }
                else
                {
                    if (j+1==n)
                    {
                        retval = theString.Substring(firstIdx, theString.Length-firstIdx);
                        break;
                    }
                    else
                    {
                        retval = "";
                        break;
                    }
                }
            }

            return retval;
        }

        public static int strToIntDef(string sInt, int def)
        {
            int i = def;
            try
            {
                // Any conversion exception, such as for "abc" or a number beyond the int range,
                // returns def.
                i = System.Convert.ToInt32(sInt);
            }
            catch
            {
                i = def;
            }
            return i;
        }

        public static bool deleteFileifExists(string filename)
        {
            bool result = true;
            try
            {
                // Returns true when the file is absent or was deleted, and false when an exception
                // occurs, such as access denied or a file in use.
                if (System.IO.File.Exists(filename))
                {
                    System.IO.File.Delete(filename);
                }
            }
            catch (System.Exception)
            {
                result = false;
            }
            return result;
        }

        public static string getStrUpTo(string theString, string upTo, string ifNotFound)
        {
            string s = ifNotFound;
            // Returns the text before the first occurrence: ("key=val", "=", "x") gives "key". A
            // match at index 0 gives "", and no match gives ifNotFound.
            int idx = theString.IndexOf(upTo, 0);
            if (idx >= 0)
            {
                if (idx==0)
                {
                    s = "";
                }
                else
                {
                    s = theString.Substring(0, idx);
                }
            }
            return s;
        }

        public static string getStrFrom(string theString, string from, string ifNotFound)
        {
            string s = ifNotFound;

            int idx = theString.IndexOf(from, 0);
            if (idx >= 0)
            {
                // Returns the text after the first occurrence: ("key=val", "=", "x") gives "val".
                // A delimiter at the very end gives "", not ifNotFound.
                if (idx + from.Length >= theString.Length)
                {
                    s = "";
                }
                else
                {
                    s = theString.Substring(idx+from.Length);
                }
            }

            return s;
        }

        public static string resReplace(string basestr, string[] arr)
        {
            string sRetval = basestr;
            for (int i = 0; i < arr.Length; i++)
            {
                // Placeholders are 1-based, with $1 taking arr[0]: ("$1 of $2", ["3", "5"]) gives
                // "3 of 5".
                sRetval = sRetval.Replace("$"+Convert.ToString(i+1), arr[i]);
            }

            return sRetval;
        }

        public static int diffInSeconds(System.DateTime dtStart, System.DateTime dtEnde)
        {
            int riBetween=0;
            TimeSpan d;
            int dir = 1;

            // The difference is taken as a positive TimeSpan and the sign is restored afterwards,
            // so swapping the arguments flips the sign and equal times give 0.
            if (dtEnde > dtStart)
            {
                d = dtEnde.Subtract(dtStart);
                dir = 1;
            }
            else
            {
                d = dtStart.Subtract(dtEnde);
                dir = -1;
            }
            // Whole seconds, minutes, hours and days are added up and milliseconds dropped, so
            // 90.7 s gives 90 and -90.7 s gives -90.
            riBetween = riBetween + d.Seconds;
            riBetween = riBetween + d.Minutes * 60;
            riBetween = riBetween + d.Hours * 3600;
            riBetween = riBetween + d.Days * 86400;
            riBetween *= dir;

            return riBetween;

        }
        public static int diffInMinutes(System.DateTime dtStart, System.DateTime dtEnde)
        {
            int riBetween = 0;
            TimeSpan d;
            int dir = 1;

            if (dtEnde > dtStart)
            {
                d = dtEnde.Subtract(dtStart);
                dir = 1;
            }
            else
            {
                d = dtStart.Subtract(dtEnde);
                dir = -1;
            }
            // Seconds are dropped, so 2 min 59 s gives 2.
            riBetween = riBetween + d.Minutes;
            riBetween = riBetween + d.Hours * 60;
            riBetween = riBetween + d.Days * 1440;
            riBetween *= dir;

            return riBetween;

        }

        public static bool isStringAnInteger(string sInt)
        {
            try
            {
                // Accepts whatever Convert.ToInt64 accepts, so the whole long range passes, not
                // only int. "3.5" or "abc" give false.
                Int64 res = System.Convert.ToInt64(sInt);
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Splits a string by spaces, that are not within quotation marks.
        /// Removes the quotation marks and double quotation marks within each substring.
        /// Can be used for multi-part parameters.
        /// </summary>
        /// <param name="sinput"></param>
        /// <returns></returns>
        public static List<string> splitByBlank(string sinput)
        {
            // The lookbehind matches a space only when the text from the start up to it holds an
            // even number of quotes, meaning the space lies outside any quoted part. .NET allows
            // this variable-length lookbehind.
            string pattern = "(?<=^(?:[^\"]*\"[^\"]*\")*[^\"]*) ";
            string[] a = Regex.Split(sinput, pattern);
            List<string> result = new List<string>();
            foreach (string o in a)
            {
                string s = o.Trim();
                // Pieces are trimmed and empty ones dropped, so repeated spaces do not produce
                // empty parameters.
                if (s.Length > 0)
                {
                    // A piece wrapped in quotes loses them and its doubled quotes become single: a
                    // "b c" "d""e" splits into a, b c and d"e.
                    if ((s.Length > 1) && (s.Substring(0,1) == "\"") && (s.Substring(s.Length-1,1) == "\""))
                    {
                        s = s.Substring(1, s.Length-2);
                        s = s.Replace("\"\"", "\"");
                    }
                    result.Add(s);
                }
            }

            return result;
        }

        public static string doubleQuote(string sinput)
        {
            string s;
            if (string.IsNullOrEmpty(sinput))
            {
                s = "\"\"";
            }
            else
            {
                // Produces the form splitByBlank reads back: inner quotes are doubled and the
                // whole is wrapped, so say "hi" becomes "say ""hi""". Null or empty gives four
                // quote characters.
                s = sinput.Replace("\"", "\"\"");
            }
            return "\"" + s + "\"";
        }

        #endregion

        #region dateFormattingCriteria
        /// <summary>
        /// per definition a dateTime string formatted as yyyy-MM-dd thh:mm:ss.ffffff
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static string DateTimeToSWString(DateTime dt)
        {
            string retval = "";
            // Six fraction digits keep microseconds, and the last tick digit is dropped. The T is
            // written as a literal letter.
            retval = dt.ToString("yyyy-MM-ddTHH:mm:ss.ffffff");

            return retval;
        }
        
        /// <summary>
        /// per definition a dateTime string formatted as yyyy-MM-dd thh:mm:ss.ffffff
        /// </summary>
        /// <param name="datetimestring"></param>
        /// <param name="defaultdt"></param>
        /// <returns></returns>
        public static DateTime SWStringToDateTime(string datetimestring, DateTime defaultdt)
        {
            DateTime dt = defaultdt;

            if (!DateTime.TryParseExact(datetimestring, "yyyy-MM-ddTHH:mm:ss.ffffff", CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
            {
                // TryParseExact writes DateTime.MinValue to dt on failure, so the default is
                // assigned again here. Without this step callers would get MinValue instead of
                // defaultdt.
                dt = defaultdt;
            }
            return dt;
        }
        /// <summary>
        /// Values are distinct powers of two so they combine with |, as in FinishWord |
        /// IncludeEllipsis.
        /// </summary>
        [Flags]
        public enum TruncateOptions
        {
            None = 0,
            FinishWord = 1,
            AllowLastWordToGoOverMaxLength = 2,
            IncludeEllipsis = 4
        }
        public static String TruncateString(string valueToTruncate, int maxLength)
        {
            // With None the text is cut hard at maxLength, without an ellipsis.
            return TruncateString(valueToTruncate, maxLength, SWUtil.TruncateOptions.None);
        }

        /// <summary>
        /// Trunctates a string based on provided truncateOptions...
        /// </summary>
        /// <param name="valueToTruncate">The value to be truncated.</param>
        /// <param name="maxLength">The maximum length.</param>
        /// <param name="options">The truncate options.</param>
        /// <returns></returns>
        public static String TruncateString(string valueToTruncate, int maxLength, SWUtil.TruncateOptions options)
        {
            // if nothing was passed in, return string.Empty
            if (valueToTruncate == null)
                return String.Empty;

            // if value to truncate is shorter than max. length then return value passed in
            if (valueToTruncate.Length <= maxLength)
                return valueToTruncate;

            bool includeEllipsis = (options & SWUtil.TruncateOptions.IncludeEllipsis) == SWUtil.TruncateOptions.IncludeEllipsis;
            bool finishWord = (options & SWUtil.TruncateOptions.FinishWord) == SWUtil.TruncateOptions.FinishWord;
            bool allowLastWordToGoOverMaxLength = (options & SWUtil.TruncateOptions.AllowLastWordToGoOverMaxLength) == SWUtil.TruncateOptions.AllowLastWordToGoOverMaxLength;
            string result = valueToTruncate;

            // for the ellipsis, we reserve one character
            if (includeEllipsis)
                maxLength--;

            // find last space before max length
            int lastSpace = result.LastIndexOf(" ", maxLength, StringComparison.CurrentCultureIgnoreCase);

            // For "the quick brown fox" with maxLength 10, without FinishWord the result is "the
            // quick " (10 characters). With FinishWord alone, the cut goes to the last space found
            // searching back from index 10, at index 9, giving "the quick". When no such space
            // exists, the string is returned whole.
            if (!finishWord) // then we cut it off at the max length
                result = result.Remove(maxLength);
            else if (allowLastWordToGoOverMaxLength) // then we find the next space and truncate there
            {
                // Moves the cut forward to the first space at or after maxLength: in the example
                // that is index 15, giving "the quick brown". With no later space the whole text
                // stays.
                int nextSpace = result.IndexOf(" ", maxLength, StringComparison.CurrentCultureIgnoreCase);
                if (nextSpace != -1) // just remove everything after the next space
                    result = result.Remove(nextSpace);
            }
            else if ((!allowLastWordToGoOverMaxLength) && (lastSpace > -1)) // return the value from 0 to last space
                result = result.Remove(lastSpace);

            // The ellipsis is added only when something was cut, as the HTML entity &hellip;. It
            // renders as the one character reserved above but is 8 characters long in the string.
            if (includeEllipsis && (result.Length < valueToTruncate.Length))
                result += "&hellip;";

            return result;
        }
        public static DateTime truncateMilliseconds(DateTime dt)
        {
            // Subtracting Ticks % TicksPerSecond clears milliseconds and smaller ticks while
            // keeping the Kind.
            DateTime retval = new DateTime(dt.Ticks - (dt.Ticks % TimeSpan.TicksPerSecond), dt.Kind);
            return retval;
        }
        public static string removeUnicodeChars(string s)
        {
            string retval="";
            bool bHasUnicode = false;
            // This first pass only checks whether any char is above 255. If none is, the input is
            // returned as it is, without being rebuilt.
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if ((int)c > 255)
                {
                    bHasUnicode = true;
                    break;
                }
            }

            if (bHasUnicode)
            {
                for (int i = 0; i < s.Length; i++)
                {
                    char c = s[i];
                    // Each UTF-16 unit above 255 becomes '?', so a surrogate pair becomes "??".
                    // Latin-1 characters such as 'é' (233) are kept.
                    if ((int)c > 255)
                    {
                        retval += '?';
                    }
                    else
                    {
                        retval += c;
                    }
                }
            }
            else
            {
                retval = s;
            }

            return retval;
        }
        public static string Hex4StringToString(string hexstring)
        {
            string retval = "";
            // Four hex digits form one character, so "0041" gives "A". A trailing group shorter
            // than four is ignored, and a non-hex group throws FormatException. Convert.ToInt32
            // with base 16 accepts the "0x" prefix.
            for (int i = 0; i < hexstring.Length-3; i+=4 )
            {
                char ch = (char)Convert.ToInt32("0x"+ hexstring.Substring(i,4), 16); 
                retval += ch;
            }

            return retval;
        }

        public static string StringToHex4String(string inputstring)
        {
            StringBuilder buf = new StringBuilder();

            foreach (char ch in inputstring)
            {
                // Each UTF-16 code unit becomes four uppercase hex digits, so 'A' gives "0041",
                // and Hex4StringToString reverses this exactly.
                buf.Append(Convert.ToInt32(ch).ToString("X4"));
            }

            return buf.ToString();
        }
        #endregion
    }
}
