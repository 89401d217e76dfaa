using System.Security.Cryptography;
using System.Text;
using System;

namespace BraveNor.Utilities
{
    /// <summary>
    /// Encrypt and Decrypt must see the same key setting and the same useHashing flag. The key is
    /// read once, when the type is first used.
    /// </summary>
    public class BVCryptorEngine
    {
        // cipher key - fixed length and case sensitive; the CryptoSecurityKey app setting replaces the default
        private static readonly string cryptoSecurityKey = BVConfigReader.getAppConfigSetting("CryptoSecurityKey", "CHANGE_ME_16CHRS");

        /// <summary>
        /// Encrypt clear text (use Triple DES algorithm)
        /// </summary>
        /// <param name="toEncrypt">String to encrypt</param>
        /// <param name="useHashing">Enable hashing encryption</param>
        /// <returns>String encrypted</returns>
        public static string Encrypt(string toEncrypt, bool useHashing)
        {
            byte[] keyArray; // declare here for compatibility with netcore

            // convert string to clear text
            byte[] toEncryptArray = UTF8Encoding.UTF8.GetBytes(toEncrypt);

            // Hashing turns any key text into MD5's 16 bytes, which is a length Triple DES
            // accepts. Without hashing, the key's UTF-8 bytes must number 16 or 24, or setting Key
            // throws. A non-ASCII character takes two or more bytes.
            if (useHashing)
            {
                MD5CryptoServiceProvider hashmd5 = new MD5CryptoServiceProvider();
                keyArray = hashmd5.ComputeHash(UTF8Encoding.UTF8.GetBytes(cryptoSecurityKey));
                hashmd5.Clear();
            }
            else
            {
                keyArray = UTF8Encoding.UTF8.GetBytes(cryptoSecurityKey);
            }

            TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();

            tdes.Key = keyArray;
            // ECB takes no IV, so the key plus these mode and padding settings are all that
            // Decrypt needs.
            tdes.Mode = CipherMode.ECB;
            tdes.Padding = PaddingMode.PKCS7;

            ICryptoTransform cTransform = tdes.CreateEncryptor();
            // PKCS7 pads to the next 8-byte block, adding a full block when the input is already
            // aligned. So 5 bytes give 8 and 8 give 16, and 16 bytes become 24 Base64 characters.
            byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);

            tdes.Clear();

            return Convert.ToBase64String(resultArray, 0, resultArray.Length);
        }

        /// <summary>
        /// Decrypt crypted string (use Triple DES algorith)
        /// </summary>
        /// <param name="cipherString">String crypted</param>
        /// <param name="useHashing">Enable hashing encryption</param>
        /// <returns>String clear</returns>
        public static string Decrypt(string cipherString, bool useHashing)
        {
            byte[] keyArray;    // declare here for compatibility with netcore
            byte[] toDecryptArray = Convert.FromBase64String(cipherString);

            if (useHashing)
            {
                MD5CryptoServiceProvider hashmd5 = new MD5CryptoServiceProvider();
                keyArray = hashmd5.ComputeHash(UTF8Encoding.UTF8.GetBytes(cryptoSecurityKey));
                hashmd5.Clear();
            }
            else
            {
                keyArray = UTF8Encoding.UTF8.GetBytes(cryptoSecurityKey);
            }

            TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
            tdes.Key = keyArray;
            tdes.Mode = CipherMode.ECB;
            tdes.Padding = PaddingMode.PKCS7;

            ICryptoTransform cTransform = tdes.CreateDecryptor();
            // A wrong key or flag mostly fails the padding check here and throws
            // CryptographicException.
            byte[] resultArray = cTransform.TransformFinalBlock(toDecryptArray, 0, toDecryptArray.Length);
            tdes.Clear();
            return UTF8Encoding.UTF8.GetString(resultArray);
        }
    }
}
