using System;

namespace ZENMETRA.Common.Types
{
    internal class Namespaces
    {
        /// <summary>
        /// ZENMETRA matches the namespace used in the DataContract attributes on MailSettings and
        /// NGlobalSettings.
        /// </summary>
        public const String Base = "http://www.teltevex.com.tr/";
        public const String ZENMETRA = "http://www.teltevex.com.tr/ZENMETRA/";
    }
}
