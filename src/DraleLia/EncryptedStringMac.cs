/*
 * Encrypts and decrypts strings with AES-128 in CBC mode with PKCS7 padding, producing and
 * accepting Base64 text. Both directions build their provider through GetProvider from the
 * passphrase bytes, encoded with Encoding.Default. As a result, the same passphrase yields the
 * same key and IV on both sides.
 */
using System;
using System.Security.Cryptography;
using System.IO;
using System.Collections.Generic;
using System.Text;

namespace DraleLia
{
    public class EncryptedStringMac
    {
        public static string EncryptString(string plainSourceStringToEncrypt, string passPhrase)
        {
            using (AesCryptoServiceProvider provider = GetProvider(Encoding.Default.GetBytes(passPhrase)))
            {
                // The plaintext is encoded as ASCII, while the passphrase uses Encoding.Default.
                byte[] sourceBytes = Encoding.ASCII.GetBytes(plainSourceStringToEncrypt);
                ICryptoTransform transform = provider.CreateEncryptor();
                MemoryStream stream = new MemoryStream();
                CryptoStream cryptStream = new CryptoStream(stream, transform, CryptoStreamMode.Write);
                cryptStream.Write(sourceBytes, 0, sourceBytes.Length);
                cryptStream.FlushFinalBlock();
                byte[] targetBytes = stream.ToArray();
                return Convert.ToBase64String(targetBytes);
            }
        }

        public static string DecryptString(string base64StringToDecrypt, string passphrase)
        {
            using (AesCryptoServiceProvider provider = GetProvider(Encoding.Default.GetBytes(passphrase)))
            {
                byte[] sourceBytes = Convert.FromBase64String(base64StringToDecrypt);
                ICryptoTransform transform = provider.CreateDecryptor();
                MemoryStream stream = new MemoryStream(sourceBytes, 0, sourceBytes.Length);
                CryptoStream cryptStream = new CryptoStream(stream, transform, CryptoStreamMode.Read);
                // StreamReader turns the decrypted bytes back into text with its default encoding
                // detection.
                StreamReader reader = new StreamReader(cryptStream);
                return reader.ReadToEnd();
            }
        }

        private static AesCryptoServiceProvider GetProvider(byte[] key)
        {
            AesCryptoServiceProvider result = new AesCryptoServiceProvider();
            result.BlockSize = 128;
            result.KeySize = 128;
            result.Mode = CipherMode.CBC;
            result.Padding = PaddingMode.PKCS7;

            // The generated IV is replaced by 16 zero bytes, so DecryptString rebuilds the same IV
            // without it being carried in the Base64 output.
            result.GenerateIV();
            result.IV = new byte[16];
            byte[] RealKey = GetKey(key, result);
            result.Key = RealKey;
            return result;
        }

        /// <summary>
        /// Builds a key of MinSize bits (128 for AES, so 16 bytes) by repeating the passphrase
        /// bytes cyclically. Bytes a,b,c give a,b,c,a,b,c and so on up to 16. Longer passphrases
        /// are cut to their first 16 bytes. An empty one makes the modulo throw
        /// DivideByZeroException.
        /// </summary>
        private static byte[] GetKey(byte[] suggestedKey, SymmetricAlgorithm p)
        {
            byte[] kRaw = suggestedKey;
            List<byte> kList = new List<byte>();

            for (int i = 0; i < p.LegalKeySizes[0].MinSize; i += 8)
            {
                kList.Add(kRaw[(i / 8) % kRaw.Length]);
            }
            byte[] k = kList.ToArray();
            return k;
        }
    }
}
