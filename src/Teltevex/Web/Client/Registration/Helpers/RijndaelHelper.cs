/*
 * Encrypts and decrypts strings with RijndaelManaged, exchanging the ciphertext as base64. Both
 * methods use the class defaults (CBC mode with PKCS7 padding), so a string comes back intact only
 * when decrypted with the same key and IV used to encrypt it. Null or empty text, key or IV throws
 * ArgumentNullException, and a key or IV of a length Rijndael does not accept throws when
 * assigned.
 */
using System.IO;
using System.Security.Cryptography;

namespace Teltevex.Web.Client.Registration.Helpers
{
    public static class RijndaelHelper
    {
        /// <summary>
        /// The StreamWriter encodes the text as UTF-8 before encryption, and the StreamReader in
        /// DecryptStringFromBytesAsBase64 reads it back the same way.
        /// </summary>
        public static string EncryptStringToBytesAsBase64(string plainText, byte[] key, byte[] vector)
        {
            byte[] encrypted = null;

            if (plainText == null || plainText.Length <= 0)
            {
                throw new System.ArgumentNullException("plainText");
            }
            if (key == null || key.Length == 0)
            {
                throw new System.ArgumentNullException("key");
            }
            if (vector == null || vector.Length == 0)
            {
                throw new System.ArgumentNullException("iv");
            }

            ICryptoTransform encryptor;

            using (RijndaelManaged rijndael = new RijndaelManaged())
            {
                rijndael.Key = key;
                rijndael.IV = vector;

                encryptor = rijndael.CreateEncryptor(rijndael.Key, rijndael.IV);

                using (MemoryStream ms = new MemoryStream())
                using (CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                {
                    // The writer is disposed before ms.ToArray so that closing it flushes the
                    // CryptoStream's final padded block. Reading any earlier would miss that last
                    // block.
                    using (StreamWriter sw = new StreamWriter(cs))
                    {
                        sw.Write(plainText);
                    }
                    encrypted = ms.ToArray();
                }
            }
            return System.Convert.ToBase64String(encrypted);
        }
        public static string DecryptStringFromBytesAsBase64(string cipherText, byte[] key, byte[] vector)
        {
            if (cipherText == null || cipherText.Length <= 0)
            {
                throw new System.ArgumentNullException("cipherText");
            }
            if (key == null || key.Length == 0)
            {
                throw new System.ArgumentNullException("key");
            }
            if (vector == null || vector.Length == 0)
            {
                throw new System.ArgumentNullException("iv");
            }

            string plaintext = null;
            using (RijndaelManaged rijndael = new RijndaelManaged())
            {
                rijndael.Key = key;
                rijndael.IV = vector;

                ICryptoTransform decryptor = rijndael.CreateDecryptor(rijndael.Key, rijndael.IV);

                // The base64 text is decoded first, so invalid base64 throws FormatException. Text
                // encrypted with another key or IV does not come back intact.
                using (MemoryStream msDecrypt = new MemoryStream(System.Convert.FromBase64String(cipherText)))
                using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                    plaintext = srDecrypt.ReadToEnd();
            }
            return plaintext;
        }
    }
}
