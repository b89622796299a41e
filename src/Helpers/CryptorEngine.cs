/*
 * Encrypts and decrypts the stored connection passwords with TripleDES under the program's own key,
 * MD5-hashed when useHashing is set; the cipher text is kept as Base64.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace SelviRex.Helpers
{
    /// <summary>
    /// Turns a password into Base64 cipher text and back with TripleDES in ECB mode with PKCS7
    /// padding. Both directions build the same algorithm through CreateAlgorithm, so text encrypted
    /// with one useHashing value decrypts only with that same value.
    /// </summary>
    public static class CryptorEngine
    {
        private const string SecurityKey = "SelviRex.AutoTaxImport.1";

        public static string Encrypt(string toEncrypt, bool useHashing)
        {
            byte[] data = Encoding.UTF8.GetBytes(toEncrypt);
            using (var tripleDes = CreateAlgorithm(useHashing))
            {
                return Convert.ToBase64String(tripleDes.CreateEncryptor().TransformFinalBlock(data, 0, data.Length));
            }
        }

        public static string Decrypt(string cipherString, bool useHashing)
        {
            byte[] data = Convert.FromBase64String(cipherString);
            using (var tripleDes = CreateAlgorithm(useHashing))
            {
                return Encoding.UTF8.GetString(tripleDes.CreateDecryptor().TransformFinalBlock(data, 0, data.Length));
            }
        }

        private static TripleDESCryptoServiceProvider CreateAlgorithm(bool useHashing)
        {
            // The key text is 24 UTF-8 bytes, which is a valid three-key TripleDES length. With
            // useHashing set, MD5 turns it into 16 bytes, which TripleDES takes as a two-key key.
            byte[] key = Encoding.UTF8.GetBytes(SecurityKey);
            if (useHashing)
            {
                using (var md5 = new MD5CryptoServiceProvider())
                {
                    key = md5.ComputeHash(key);
                }
            }

            return new TripleDESCryptoServiceProvider { Key = key, Mode = CipherMode.ECB, Padding = PaddingMode.PKCS7 };
        }
    }
}
