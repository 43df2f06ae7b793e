/*
 * Encrypts and decrypts settings text as Base64 through a Rijndael helper. The key is the UTF-8
 * bytes of Value and the IV is one shared array. There are two formats. "Clear" encrypts the text
 * as it is. "Key" wraps the text in an envelope before encrypting: two random characters, the
 * local date as yyyyMMdd, the text, the local time as HHmm, and two more random characters.
 * ClearKey strips that envelope and can check its time against the clock. Text must be decrypted
 * with the method of the same format.
 */
using System;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Text;

namespace Teltevex.Web.Client.Registration.Helpers
{
    public class EncryptionHelper
    {
        /// <summary>
        /// Public and writable: changing it changes the key for every later call, and text
        /// encrypted under the old value no longer decrypts. Its UTF-8 length must be a valid
        /// Rijndael key size (16, 24 or 32 bytes).
        /// </summary>
        public static string Value = "KEY_PLACEHOLDER_";
        /// <summary>
        /// Never written after creation, so every call in this class uses the same IV.
        /// </summary>
        private static byte[] _vector = new byte[16];

        /// <summary>
        /// EncryptKey
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static string EncryptKey(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }
            // Example: "abc" encrypted at 14:05 is built as two random characters, eight date
            // digits, "abc", "1405" and two random characters, 19 characters in all, before
            // encryption.
            return RijndaelHelper.EncryptStringToBytesAsBase64(GetRandomAlphaNumeric(2) + DateTime.Now.ToString("yyyyMMdd") + text + DateTime.Now.ToString("HHmm") + GetRandomAlphaNumeric(2), GetKey(), _vector);
        }

        /// <summary>
        /// EncryptClear
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static string EncryptClear(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }
            return RijndaelHelper.EncryptStringToBytesAsBase64(text, GetKey(), _vector);
        }

        public static string DecryptClear(string text)
        {
            return RijndaelHelper.DecryptStringFromBytesAsBase64(text, GetKey(), _vector);
        }

        /// <summary>
        /// Encript Key 4 Registration
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static string EncryptKeyWithParameter(string text, string keyValue)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }
            // Same envelope as EncryptKey, but the key comes from keyValue. DecryptKey always uses
            // Value, so this output decrypts there only when keyValue equals Value.
            return RijndaelHelper.EncryptStringToBytesAsBase64(GetRandomAlphaNumeric(2) + DateTime.Now.ToString("yyyyMMdd") + text + DateTime.Now.ToString("HHmm") + GetRandomAlphaNumeric(2), Encoding.UTF8.GetBytes(keyValue), _vector);
        }

        /// <summary>
        /// DecryptKey
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static string DecryptKey(string text, bool checkDate = false, bool noClear = false)
        {
            string decryptPassword = RijndaelHelper.DecryptStringFromBytesAsBase64(text, GetKey(), _vector);

            // Text that decrypts to nothing returns empty before ClearKey could fail on it.
            if (string.IsNullOrEmpty(decryptPassword))
            {
                return string.Empty;
            }
            // noClear returns the whole envelope, random characters and timestamp included.
            if (noClear)
            {
                return decryptPassword;
            }
            return ClearKey(decryptPassword, checkDate);
        }

        /// <summary>
        /// ClearKey
        /// </summary>
        /// <param name="text"></param>
        /// <param name="checkDate"></param>
        /// <returns></returns>
        public static string ClearKey(string text, bool checkDate = false)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }
            // Example for a three-character payload: the 19-character envelope loses two
            // characters at each end, leaving 15. The first 8 give year, month and day, the last 4
            // give hour and minute, and the middle 3 are returned.
            text = text.Remove(0, 2);
            text = text.Remove(text.Length - 2, 2);

            var dataText = text.Substring(0, 8) + text.Substring(text.Length - 4, 4);
            // Malformed input is not caught here. Text that is too short makes Remove or Substring
            // throw, non-digit fields make Parse throw, and impossible dates make the DateTime
            // constructor throw.
            int year = Int32.Parse(dataText.Substring(0, 4));
            int month = Int32.Parse(dataText.Substring(4, 2));
            int day = Int32.Parse(dataText.Substring(6, 2));
            int hours = Int32.Parse(dataText.Substring(8, 2));
            int minutes = Int32.Parse(dataText.Substring(10, 2));

            DateTime dateTime = new DateTime(year, month, day, hours, minutes, 0);
            // With checkDate, the timestamp, whose seconds are zero, must be within five minutes
            // of local now. A stamp of 14:05 passes from 14:00:00 through 14:10:00.
            if (!checkDate || (DateTime.Now.AddMinutes(-5) <= dateTime && DateTime.Now.AddMinutes(5) >= dateTime))
            {
                text = text.Remove(0, 8);
                text = text.Substring(0, text.Length - 4);
                return text;
            }

            return string.Empty;
        }

        /// <summary>
        /// GetRandomAlphaNumeric
        /// </summary>
        /// <param name="count"></param>
        /// <returns></returns>
        static string GetRandomAlphaNumeric(int count)
        {
            // Select yields one random character per letter of the 36-character alphabet and Take
            // keeps count of them. A count above 36 therefore still gives only 36 characters.
            Random random = new Random();
            var chars = "abcdefghijklmnopqrstuvwxyz0123456789";
            return new string(
                chars.Select(c => chars[random.Next(chars.Length)])
                    .Take(count)
                    .ToArray());
        }

        /// <summary>
        /// GetKey
        /// </summary>
        /// <returns></returns>
        private static byte[] GetKey()
        {
            // The key bytes come from Value at call time, so a change to Value applies at once.
            return Encoding.UTF8.GetBytes(Value);
        }
    }
}
