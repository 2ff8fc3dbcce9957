/*
 * Static helpers for the licensing code: classifying installation codes as local, building log
 * prefixes and short random ids, producing MAC-style encrypted strings, reading typed values from
 * XML, generating random license keys and comparing version strings. The MAC helpers form one
 * pipeline. A permutPw method rearranges the input, getMacPw6 to getMacPw10 also wrap it in UTC
 * time digits, and codeStringForMac encodes it as UTF-8 base64 before handing it to
 * EncryptedStringMac with a fixed key string. Failures along this path come back as an empty
 * string rather than an exception.
 */
using System;
using System.IO;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Xml;
using MelriRa;
using BrimeVik;
using PelteLin.NET;
using System.Security.Cryptography;

namespace DraleLia
{
    /// <summary>
    /// Summary description for LPUtils.
    /// </summary>
    public class LPUtils
    {

        /// <summary>
        /// was it installed from a local provider (TN or licenseproject)
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public static bool isInstcodeTypeLocal(int code)
        {
            bool retVal = true;
            // True only for ISPROVIDER_TN, ISGROUPLICENSING_ADVANCED, ISPROVIDER_LICENSEPROJECT
            // and any code not listed here, through the default; every other listed provider and
            // reseller code, ISRESELLER_TN included, gives false, and a newly added code counts as
            // local until it gets its own case.
            switch ( code )
            {
                case LPConstants.INSTCODE_ISPROVIDER_APPWINSTALLER:
                    retVal = false;
                    break;
                case LPConstants.INSTCODE_ISPROVIDER_OTHERREGDOWNLOAD:
                    retVal = false;
                    break;
                case LPConstants.INSTCODE_ISPROVIDER_OTHEROFFLINE:
                    retVal = false;
                    break;
                case LPConstants.INSTCODE_ISPROVIDER_TN:
                    retVal = true;
                    break;
                case LPConstants.INSTCODE_ISRESELLER_APPWINSTALLER:
                    retVal = false;
                    break;
                case LPConstants.INSTCODE_ISRESELLER_OTHERREGDOWNLOAD:
                    retVal = false;
                    break;
                case LPConstants.INSTCODE_ISRESELLER_OTHEROFFLINE:
                    retVal = false;
                    break;
                case LPConstants.INSTCODE_ISRESELLER_TN:
                    retVal = false;
                    break;
                case (LPConstants.INSTCODE_ISPROVIDER_OTHERAPP):
                    retVal = false;
                    break;
                case LPConstants.INSTCODE_ISRESELLER_OTHERAPP:
                    retVal = false;
                    break;
                case LPConstants.INSTCODE_ISGROUPLICENSING_ADVANCED:
                    retVal = true;
                    break;
                case LPConstants.INSTCODE_ISPROVIDER_LICENSEPROJECT:
                    retVal = true;
                    break;
                default:
                    retVal = true;
                    break;
            }

            return retVal;
        }

        /// <summary>
        /// prepends a string with a requestid
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static string outputID( string id )
        {
            string retVal;
            if ( id != null )
            {
                // For id 42 this gives "Req42- ", an empty id gives "Req- ", and null gives
                // "Req???- ".
                retVal = "Req" + id + "- ";
            }
            else
            {
                retVal = "Req???- ";
            }
            return retVal;
        }

        /// <summary>
        /// generate id for webapplication download installation. Format: up to 8 digits, hexadecimal
        /// </summary>
        /// <returns>a random string of up to 8 digits, hexadecimal</returns>
        public static string GetNewID()
        {
            string retVal = string.Empty;
            // Hashes the GUID's text to an int and formats it as lowercase hex; an int has at most
            // 8 hex digits, and negatives print as their full 8-digit two's-complement form, so
            // the result is 1 to 8 characters.
            retVal = Guid.NewGuid().ToString().GetHashCode().ToString( "x" );
            if ( retVal.Length <= 10 )
            {
                return retVal;
            }
            else
            {
                return retVal.Substring( 0, 10 );
            }
        }

        #region Mac Algorithm

        /// <summary>
        /// Returns the input unchanged; it is the permutation step of getMacPw1 and getMacPw6.
        /// </summary>
        private static string permutPw1( string pw )
        {
            string retVal = pw;
            return retVal;
        }

        private static string permutPw2( string pw )
        {
            string retVal = "";
            try
            {
                // Swaps the first and last characters, so "abcd" becomes "dbca" and "ab" becomes
                // "ba"; for empty, one-character or null input a call throws, and the result is an
                // empty string.
                retVal = pw.Substring( pw.Length - 1, 1 ) + pw.Substring( 1, pw.Length - 2 ) + pw.Substring( 0, 1 );
            }
            catch ( Exception )
            {
                retVal = "";
            }
            return retVal;
        }

        private static string permutPw3( string pw )
        {
            string retVal = "";
            try
            {
                // Rotates left by three, so "abcdef" becomes "defabc"; exactly three characters
                // come back unchanged, and shorter input throws and yields an empty string.
                retVal = pw.Substring( 3 ) + pw.Substring( 0, 3 );
            }
            catch ( Exception )
            {
                retVal = "";
            }
            return retVal;
        }

        private static string permutPw4( string pw )
        {
            string retVal = "";
            try
            {
                // Even positions are prepended and odd ones appended, so "abcdef" builds a, ab,
                // cab, cabd, ecabd and ends as "ecabdf"; an empty string stays empty.
                for ( int i = 0; i < pw.Length; i++ )
                {
                    if ( i % 2 == 1 )
                    {
                        retVal = retVal + pw.Substring( i, 1 );
                    }
                    else
                    {
                        retVal = pw.Substring( i, 1 ) + retVal;
                    }
                }
            }
            catch ( Exception )
            {
                retVal = "";
            }
            return retVal;
        }

        private static string permutPw5( string pw )
        {
            string retVal = "";
            try
            {
                string pre = "";
                string preRest = "";
                for ( int i = 0; i < pw.Length; i++ )
                {
                    // Every third character, at positions 2, 5, 8 and so on, moves to the end in
                    // order: "abcdefg" becomes "abdeg" followed by "cf", which is "abdegcf".
                    if ( ( i + 1 ) % 3 == 0 )
                    {
                        pre = pre + pw.Substring( i, 1 );
                    }
                    else
                    {
                        preRest = preRest + pw.Substring( i, 1 );
                    }
                }
                retVal = preRest + pre;
            }
            catch ( Exception )
            {
                retVal = "";
            }
            return retVal;
        }

        public static string getMacPw1( string pw )
        {
            string retVal = "";

            try
            {
                // getMacPw1 to getMacPw5 pair permutPw1 to permutPw5 with key strings 1 to 5 in
                // the same order; the result is whatever codeStringForMac returns, or an empty
                // string if anything throws.
                retVal = codeStringForMac( permutPw1( pw ), "MAC_KEY_1_PLACEHOLDER" );
            }
            catch ( Exception )
            {
                retVal = "";
            }

            return retVal;
        }

        public static string getMacPw2( string pw )
        {
            string retVal = "";

            try
            {
                retVal = codeStringForMac( permutPw2( pw ), "MAC_KEY_2_PLACEHOLDER" );
            }
            catch ( Exception )
            {
                retVal = "";
            }

            return retVal;
        }

        public static string getMacPw3( string pw )
        {
            string retVal = "";

            try
            {
                retVal = codeStringForMac( permutPw3( pw ), "MAC_KEY_3_PLACEHOLDER" );
            }
            catch ( Exception )
            {
                retVal = "";
            }

            return retVal;
        }

        public static string getMacPw4( string pw )
        {
            string retVal = "";

            try
            {
                retVal = codeStringForMac( permutPw4( pw ), "MAC_KEY_4_PLACEHOLDER" );
            }
            catch ( Exception )
            {
                retVal = "";
            }

            return retVal;
        }

        public static string getMacPw5( string pw )
        {
            string retVal = "";

            try
            {
                retVal = codeStringForMac( permutPw5( pw ), "MAC_KEY_5_PLACEHOLDER" );
            }
            catch ( Exception )
            {
                retVal = "";
            }

            return retVal;
        }

        public static string getMacPw6( string pw, DateTime tsx )
        {
            string retVal = "";

            try
            {
                // ToUniversalTime treats a DateTime of Unspecified kind as local and leaves a Utc
                // one unchanged, so the same instant passed with a different Kind can give
                // different digits.
                DateTime ts = tsx.ToUniversalTime();

                string pwx = permutPw1( pw );
                // Two-digit UTC hour and second, the unchanged input, then the two-digit minute:
                // at 14:05:09 UTC with "abc" this is "1409abc05". The date is not part of the
                // text, and getMacPw6 to getMacPw10 use key strings 5 down to 1, the reverse of
                // getMacPw1 to getMacPw5.
                string enc = string.Format( "{0:00}", ts.Hour ) + string.Format( "{0:00}", ts.Second ) + pwx + string.Format( "{0:00}", ts.Minute );

                retVal = codeStringForMac( enc, "MAC_KEY_5_PLACEHOLDER" );
            }
            catch ( Exception )
            {
                retVal = "";
            }

            return retVal;
        }

        public static string getMacPw7( string pw, DateTime tsx )
        {
            string retVal = "";

            try
            {
                DateTime ts = tsx.ToUniversalTime();
                string pwx = permutPw2( pw );
                // Second, minute, the first/last-swapped input, then the hour: 14:05:09 UTC with
                // "abcd" gives "0905dbca14".
                string enc = string.Format( "{0:00}", ts.Second ) + string.Format( "{0:00}", ts.Minute ) + pwx + string.Format( "{0:00}", ts.Hour );

                retVal = codeStringForMac( enc, "MAC_KEY_4_PLACEHOLDER" );
            }
            catch ( Exception )
            {
                retVal = "";
            }

            return retVal;
        }

        public static string getMacPw8( string pw, DateTime tsx )
        {
            string retVal = "";

            try
            {
                DateTime ts = tsx.ToUniversalTime();

                string pwx = permutPw3( pw );
                // The last digit of the second and the tens digit of the hour, then the two-digit
                // minute and the rotated input: 14:05:09 UTC with "abcdef" gives "9", "1", "05",
                // "defabc", which is "9105defabc".
                string enc = System.Convert.ToString( ts.Second % 10 ) + System.Convert.ToString( ts.Hour / 10 ) + string.Format( "{0:00}", ts.Minute ) + pwx;

                retVal = codeStringForMac( enc, "MAC_KEY_3_PLACEHOLDER" );
            }
            catch ( Exception )
            {
                retVal = "";
            }

            return retVal;
        }

        public static string getMacPw9( string pw, DateTime tsx )
        {
            string retVal = "";

            try
            {
                DateTime ts = tsx.ToUniversalTime();

                string pwx = permutPw4( pw );
                // Tens digit of the second, two-digit minute, the interleaved input, then the
                // two-digit second: 14:05:09 UTC with "abcdef" gives "005ecabdf09".
                string enc = System.Convert.ToString( ts.Second / 10 ) + string.Format( "{0:00}", ts.Minute ) + pwx + string.Format( "{0:00}", ts.Second );

                retVal = codeStringForMac( enc, "MAC_KEY_2_PLACEHOLDER" );
            }
            catch ( Exception )
            {
                retVal = "";
            }

            return retVal;
        }

        public static string getMacPw10( string pw, DateTime tsx )
        {
            string retVal = "";

            try
            {
                DateTime ts = tsx.ToUniversalTime();

                string pwx = permutPw5( pw );
                // Last digits of the second, hour and minute, the input with every third character
                // moved, then the two-digit minute: 14:05:09 UTC with "abcdefg" gives
                // "945abdegcf05".
                string enc = System.Convert.ToString( ts.Second % 10 ) + System.Convert.ToString( ts.Hour % 10 ) + System.Convert.ToString( ts.Minute % 10 ) + pwx + string.Format( "{0:00}", ts.Minute );

                retVal = codeStringForMac( enc, "MAC_KEY_1_PLACEHOLDER" );
            }
            catch ( Exception )
            {
                retVal = "";
            }

            return retVal;
        }

        #endregion
        #region encoding/decoding

        public static string convertToBase64( string toConvert )
        {
            byte[] convert = System.Text.Encoding.UTF8.GetBytes( toConvert );
            // Uses UTF-8 bytes, so non-ASCII text round-trips through convertFromBase64; unlike
            // the MAC helpers, these two let exceptions through, for example on null input or
            // malformed base64.
            return Convert.ToBase64String( convert );
        }

        public static string convertFromBase64( string asBase64 )
        {
            byte[] convert = Convert.FromBase64String( asBase64 );
            return System.Text.Encoding.UTF8.GetString( convert );
        }

        public static string codeStringForMac( string toEncode, string pw )
        {
            string retVal = "";

            try
            {
                string base64 = convertToBase64( toEncode );
                // The text is base64 encoded before EncryptedStringMac sees it, and
                // decodeStringForMac undoes the two steps in reverse order; an exception in either
                // direction returns an empty string, which callers cannot tell apart from an empty
                // result.
                retVal = EncryptedStringMac.EncryptString( base64, pw );
            }
            catch ( Exception )
            {
                retVal = "";
            }

            return retVal;
        }

        public static string decodeStringForMac( string encoded, string pw )
        {
            string retVal = "";

            try
            {
                string base64 = EncryptedStringMac.DecryptString( encoded, pw );
                retVal = convertFromBase64( base64 );
            }
            catch ( Exception )
            {
                retVal = "";
            }

            return retVal;
        }

        #endregion

        #region XML manipulation

        public static int getIntFromNode( XmlNode basenode, string nodename, int defaultvalue )
        {
            int retVal = defaultvalue;
            // nodename is an XPath expression evaluated relative to basenode; if it matches
            // nothing the default is returned, otherwise the node's InnerText goes to
            // SWUtil.strToIntDef along with the same default.
            XmlNode elemnode = basenode.SelectSingleNode( nodename );
            if ( elemnode != null )
            {
                retVal = SWUtil.strToIntDef( elemnode.InnerText, defaultvalue );
            }
            return retVal;
        }

        public static string getStringFromNode( XmlNode basenode, string nodename, string defaultvalue )
        {
            string retVal = defaultvalue;
            XmlNode elemnode = basenode.SelectSingleNode( nodename );
            if ( elemnode != null )
            {
                retVal = elemnode.InnerText;
            }
            return retVal;
        }

        public static bool getBoolFromNode( XmlNode basenode, string nodename, bool defaultvalue )
        {
            bool retVal = defaultvalue;
            XmlNode elemnode = basenode.SelectSingleNode( nodename );
            if ( elemnode != null )
            {
                // The default sets how the text is read: with default true, only text that
                // SWUtil.isStrNo accepts gives false, and with default false, only text that
                // SWUtil.isStrYes accepts gives true, so text that neither accepts keeps the
                // default.
                if ( defaultvalue )
                {
                    retVal = !SWUtil.isStrNo( elemnode.InnerText );
                }
                else
                {
                    retVal = SWUtil.isStrYes( elemnode.InnerText );
                }
            }
            return retVal;
        }

        public static void addSimpleXMLElement( string name, string value, XmlNode parentnode, XmlDocument doc )
        {
            // doc must be the document that owns parentnode, or AppendChild throws; value becomes
            // a text node, so it is escaped when the document is written out.
            XmlElement elem = doc.CreateElement( name );
            elem.InnerText = value;
            parentnode.AppendChild( elem );
        }

        #endregion
        #region License key generation
        public static string generateCustomKey( int type, int len, string delim, int delimAt )
        {
            string retVal = "";
            StringBuilder keyBuilder = new StringBuilder();
            RandomNumberGenerator random = RandomNumberGenerator.Create();
            // type picks the alphabet: 1 is digits, 2 and 3 are letters, 4 and 5 are digits plus
            // letters (36 symbols); any other type appends nothing and gives an empty key. A len
            // of 0 or less also gives an empty key.
            for ( int i = 0; i < len; i++ )
            {
                char ch;
                if ( type == 1 )
                {
                    // nextSecureDouble is in [0, 1), so floor(10·d) is 0 to 9, and adding 48 gives
                    // '0' to '9'; the letter branch does the same with 26 and 65 for 'A' to 'Z'.
                    ch = Convert.ToChar( Convert.ToInt32( Math.Floor( 10 * nextSecureDouble( random ) + 48 ) ) );
                    keyBuilder.Append( ch );
                }
                else if ( type == 2 || type == 3 )
                {
                    ch = Convert.ToChar( Convert.ToInt32( Math.Floor( 26 * nextSecureDouble( random ) + 65 ) ) );
                    keyBuilder.Append( ch );
                }
                else if ( type == 4 || type == 5 )
                {
                    int num = Convert.ToInt32( Math.Floor( 36 * nextSecureDouble( random ) ) );
                    // 0 to 9 become digits and 10 to 35 become 'A' to 'Z'; for example num 12
                    // gives 12 - 10 + 65 = 67, which is 'C'.
                    if ( num >= 10 )
                    {
                        ch = Convert.ToChar( num - 10 + 65 );
                    }
                    else
                    {
                        ch = Convert.ToChar( num + 48 );
                    }
                    keyBuilder.Append( ch );
                }
            }
            if ( type == 3 || type == 5 )
            {
                // Types 3 and 5 come out upper case and all others lower case; digits are
                // unaffected either way.
                retVal = keyBuilder.ToString().ToUpper();
            }
            else
            {
                retVal = keyBuilder.ToString().ToLower();
            }

            if ( delimAt > 0 && !string.IsNullOrEmpty( delim ) )
            {
                string ret = "";

                int i = 0;
                // delim goes after each full group of delimAt characters but never at the end:
                // "abcdefgh" with delimAt 4 and "-" becomes "abcd-efgh", and nine characters give
                // "abcd-efgh-i". A delimAt of 0 or less, or a null or empty delim, skips the
                // grouping.
                for ( ; i + delimAt < retVal.Length; i = i + delimAt )
                {
                    ret = ret + retVal.Substring( i, delimAt );
                    ret = ret + delim;
                }

                if ( i < retVal.Length )
                {
                    ret = ret + retVal.Substring( i, retVal.Length - i );
                }

                retVal = ret;
            }

            return retVal;
        }

        private static double nextSecureDouble( RandomNumberGenerator rng )
        {
            byte[] bytes = new byte[8];
            rng.GetBytes( bytes );
            // Keeps the top 53 of 64 random bits, the width of a double's significand, so dividing
            // by 2^53 gives an exactly representable value from 0 up to (2^53-1)/2^53, never 1.
            ulong value = BitConverter.ToUInt64( bytes, 0 ) >> 11;
            return value / (double)( 1UL << 53 );
        }
        #endregion

        #region version number
        public static bool IsVersionOutdated( string maxversion, string currentversion )
        {
            bool retval = false;

            if ( !String.IsNullOrEmpty( maxversion ) && !String.IsNullOrEmpty( currentversion ) )
            {
                maxversion = maxversion.Trim();
                currentversion = currentversion.Trim();

                // Only the common prefix is compared, ordinal and case-insensitive, character by
                // character. "1.2" against "1.3.0" compares "1.2" with "1.3" and returns true,
                // while "1.2" against "1.2.1" compares equal and returns false. Null or empty on
                // either side also returns false.
                int length = Math.Min( maxversion.Length, currentversion.Length );
                if ( String.Compare( maxversion
                                    , 0                        // indexA
                                    , currentversion
                                    , 0                        // indexB
                                    , length        
                                    , StringComparison.OrdinalIgnoreCase ) < 0 )
                {
                    retval = true;
                }
            }
            return retval;
        }
        #endregion
    }
}
