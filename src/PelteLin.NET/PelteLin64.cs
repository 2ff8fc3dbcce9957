/*
 * Converts binary data, strings and numbers to and from a text form with 64 symbols, and shifts
 * strings of those symbols with a repeating key. A symbol's value is always its position in
 * codes64. The encoders cut 8-bit values into 6-bit digits and the decoder puts them back
 * together, with no padding symbols. The number helpers write a long as a fixed-width digit string
 * and read one back. encryptBase64 and decryptBase64 undo each other for alphabet-only text when
 * given the same key.
 */
using System;

namespace PelteLin.NET
{
    public class PelteLin64
    {
        /// <summary>
        /// The 64 digits in value order: '0'-'9' are 0-9, 'A'-'Z' are 10-35, 'a'-'z' are 36-61, '+'
        /// is 62 and '/' is 63. Reordering them changes every encoded value and every key shift.
        /// </summary>
        private static string codes64 = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz+/";

        /// <summary>
        /// carry holds the n bits not yet emitted, and each byte adds 8 more. Example: byte 255
        /// gives carry 255 and n 8, so the loop emits 255&gt;&gt;2 = 63 ('/') and keeps 3 with n 2.
        /// After the loop that remainder is shifted to 48 ('m'), so the result is "/m".
        /// </summary>
        public static string encode64(byte[] data)
        {
            string ret = "";
            int n = 0;
            int carry = 0;
            int d;

            for (int i = 0; i < data.Length; i++)
            {
                d = data[i];
                carry = carry * 256 + d;
                n += 8;

                while (n >= 6)
                {
                    n -= 6;
                    d = (int)(carry >> n);
                    // Keeps only the low n bits that were not emitted, so carry stays below 2^n
                    // and cannot overflow however long the input is.
                    carry %= 1 << n;
                    ret += codes64.Substring(d,1);
                }
            }

            // Leftover bits (2 or 4) are shifted to the top of a final digit, and the low bits of
            // that digit are zero.
            if (n > 0)
            {
                d = carry << (6 - n);
                ret += codes64.Substring(d, 1);
            }
            return ret;
        }

        /// <summary>
        /// Same algorithm as the byte overload, but each character's UTF-16 code is taken as the
        /// 8-bit value.
        /// </summary>
        public static string encode64(string data)
        {
            string ret = "";
            int n = 0;
            int carry = 0;
            int d;

            for (int i = 0; i < data.Length; i++)
            {
                d = data[i];
                carry = carry * 256 + d;
                n += 8;

                while (n >= 6)
                {
                    n -= 6;
                    d = (int)(carry >> n);
                    carry %= 1 << n;
                    ret += codes64.Substring(d, 1);
                }
            }

            if (n > 0)
            {
                d = carry << (6 - n);
                ret += codes64.Substring(d,1);
            }
            return ret;
        }

        /// <summary>
        /// Inverse of encode64: every 6-bit digit is added to carry, and whenever 8 bits are
        /// collected one character is appended. Tracing "/m": 63, then 63*64+48 = 4080 with n 12,
        /// so 4080&gt;&gt;4 = 255 is emitted and carry becomes 0.
        /// </summary>
        public static string decode64(string s)
        {
            string ret = "";
            int n = 0;
            int carry = 0;

            for (int i = 0; i < s.Length; i++)
            {
                int d = codes64.IndexOf(s.Substring(i, 1)); // convert character to 64 based number.

                // Decoding ends at the first character that is not in the alphabet. The rest of
                // the string is ignored.
                if (d < 0)
                    break;

                carry = carry * 64 + d;
                n += 6;

                // Fewer than 8 bits left at the end are dropped, which discards the zero fill that
                // encode64 adds to its last digit.
                if (n >= 8)
                {
                    n -= 8;
                    d = carry >> n;               // Divide to get new carry value.
                    carry %= 1 << n;            // Divide to get divisor.
                    d %= 256;                 // Convert to byte.
                    ret = ret + clsVB.Chr(d); // Add codepoint to result string.
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns -1 for a character outside the alphabet, because that is what IndexOf returns.
        /// </summary>
        public static int getNrOfBase64(char c)
        {
            int iValue = -1;
            
            iValue = codes64.IndexOf(c);
            return iValue;
        }

        /// <summary>
        /// A value outside 0..63 yields '0', the same character as digit 0.
        /// </summary>
        public static char getBase64Char(int iDigit)
        {
            char cValue = '0';

            if (iDigit >= 0 && iDigit < 64)
            {
                cValue = codes64[iDigit];
            }
            return cValue;
        }

        /// <summary>
        /// The first loop counts the digits needed: for 100 it stops at 2, because 100/64 = 1 &lt;
        /// 64. The second loop writes the digits from the highest down, 1 ('1') and then 36 ('a'),
        /// which gives "1a".
        /// </summary>
        public static string getLongIntAsBase64(long lValue, int iLen)
        {
            string sBase64 = "";
            // calculate needed digits
            int iDigits = 0;
            long lActVal;
            do
            {
                long lDigit = (long)Math.Pow(64, iDigits);
                lActVal = lValue / lDigit;
                iDigits++;
            }
            while (lActVal >= 64);

            for (int i = iDigits - 1; i >= 0; i--)
            {
                long lDigit = (long)Math.Pow(64, i);
                int iNr = (int)(lValue / lDigit);
                sBase64 += getBase64Char(iNr);
                lValue -= lDigit * iNr;
            }

            // Keeps the last iLen characters, so high-order digits are lost when the number is too
            // large for the width.
            if (sBase64.Length > iLen)
            {
                sBase64 = sBase64.Substring(sBase64.Length - iLen, iLen);
            }
            if (sBase64.Length < iLen)
            {
                // The missing length is filled in front with the result of SWUtil.fillString for
                // '0', so "1a" with iLen 4 becomes "001a" if that call returns that many '0'
                // characters.
                sBase64 = SWUtil.fillString("", '0', iLen - sBase64.Length, true) + sBase64;
            }
            return sBase64;
        }

        /// <summary>
        /// Reads from the right, and each digit weighs 64 times more than the one after it. Only
        /// the last six characters are read (indices Length-6 .. Length-1), and a shorter string is
        /// read whole. Example: "1a" gives 36*1 + 1*64 = 100.
        /// </summary>
        public static long getBase64AsLongInt(string sBase64)
        {
            long lValue = 0;
            long lDigit = 1;
            int iDigits = (sBase64.Length - 5);
            if (iDigits < 1) iDigits = 1;

            for (int i = sBase64.Length; i >= iDigits; i--)
            {
                int iNr = getNrOfBase64(sBase64[i - 1]);
                lValue += iNr * lDigit;
                lDigit *= 64;
            }
            return lValue;
        }

        /// <summary>
        /// Keeps only the characters found in codes64, in their order. Decryption cleans the key
        /// the same way, so both sides use the same digits.
        /// </summary>
        public static string fitBase64(string sCode)
        {
            string sRet = "";

            for (int i = 0; i < sCode.Length; i++)
            {
                if (getNrOfBase64(sCode[i]) >= 0)
                {
                    sRet += sCode[i];
                }
            }
            return sRet;
        }

        /// <summary>
        /// Crypts the String sString with the key sCode
        /// </summary>
        /// <param name="sString">The string to crypt. Only Base64 characters are allowed.</param>
        /// <param name="sCode">The key to crypt and decrypt with. Only Base64 characters are allowed.</param>
        public static string encryptBase64(string sString, string sCode)
        {
            string sRet = "";
            
            sCode = fitBase64(sCode);
            // % binds before -, so this is Length - (5 % Length) - 1: key length 10 starts at
            // index 4 and length 3 starts at 0. An empty key after filtering makes 5 % 0 throw
            // DivideByZeroException.
            int iPosBehindString = sCode.Length - 5 % sCode.Length - 1;

            for (int i = 0; i < sString.Length; i++)
            {
                // Adds the key digit modulo 64. Example: 'B' (11) with key digit 60 gives 71 % 64
                // = 7, which is '7'.
                int iDigit = getNrOfBase64(sString[i]) + getNrOfBase64(sCode[iPosBehindString]);
                iDigit = iDigit % 64;
                sRet += getBase64Char(iDigit);

                iPosBehindString--;
                if (iPosBehindString < 0)
                {
                    // The key is walked backwards, and after index 0 this wraps to Length - 1, so
                    // the key repeats over long input.
                    iPosBehindString = sCode.Length + iPosBehindString;
                }
            }
            return sRet;
        }

        /// <summary>
        /// Decrypts the String sEncoded with the key sCode
        /// </summary>
        /// <param name="sEncoded">The encrypted string to decrypt. Only Base64 characters are allowed.</param>
        /// <param name="sCode">The key to crypt and decrypt with. Only Base64 characters are allowed.</param>
        public static string decryptBase64(string sEncoded, string sCode)
        {
            string sRet = "";
            
            sCode = fitBase64(sCode);
            // Starts at the same index as encryptBase64 and steps the same way, so each character
            // meets the key digit that shifted it.
            int iPosBehindString = sCode.Length - 5 % sCode.Length - 1;

            for (int i = 0; i < sEncoded.Length; i++)
            {
                int iDigit = getNrOfBase64(sEncoded[i]) - getNrOfBase64(sCode[iPosBehindString]);
                // Undoes the modulo: '7' (7) minus 60 is -53, and adding 64 gives 11, which is 'B'
                // again.
                if (iDigit < 0)
                {
                    iDigit = 64 + iDigit;
                }
                sRet += getBase64Char(iDigit);

                iPosBehindString--;
                if (iPosBehindString < 0)
                {
                    iPosBehindString = sCode.Length + iPosBehindString;
                }
            }
            return sRet;
        }
    }
}
