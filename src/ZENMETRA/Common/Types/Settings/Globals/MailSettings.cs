/*
 * Declares the mail configuration as a data contract whose members also carry NSetting metadata:
 * the setting kind, a category, a description, a display name and, for most members, a serialize
 * name. The data contract attributes govern what DataContractSerializer writes, while the NSetting
 * attributes hold the descriptive data for each value. The class has only auto-properties and no
 * logic, so every value stays at its type's default until a caller sets it.
 */
using System.Runtime.Serialization;
using ZENMETRA.Common.Types.Mail;
using ZENMETRA.Common.Types.Settings;

namespace ZENMETRA.Common.Types.Settings.Globals
{
    /// <summary>
    /// The contract Name and Namespace become part of the serialized XML, so changing either makes
    /// data written earlier unreadable by DataContractSerializer.
    /// </summary>
    [DataContract(Name = "MailSettings", Namespace = "http://www.teltevex.com.tr/ZENMETRA/")]
    internal class MailSettings
    {
        /// <summary>
        /// DataMember without an Order is written in alphabetical member order, so the order of
        /// these attribute pairs and properties does not change the XML.
        /// </summary>
        [DataMember]
        [NSetting(NSettingType.Default, Category = "Genel", Description = "Varsayılan E-Posta istemcisi", SerializeName = "DefaultMailClient", DisplayName = "Varsayılan E-Posta İstemcisi")]
        public MailClientType DefaultClient { get; set; }

        [NSetting(NSettingType.Default, Category = "SMTP", Description = "SMTP Adresi", SerializeName = "SmtpAddr", DisplayName = "SMTP Adresi")]
        [DataMember]
        public string SmtpAddr { get; set; }

        [DataMember]
        [NSetting(NSettingType.Default, Category = "Exchange", Description = "Exchange Servis Adresi", SerializeName = "ExchAddr", DisplayName = "Exchange Servis Adresi")]
        public string ExchAddr { get; set; }

        [NSetting(NSettingType.Default, Category = "Exchange", Description = "Exchange Versiyonu", SerializeName = "ExchVer", DisplayName = "Exchange Versiyonu")]
        [DataMember]
        public ExchangeServerVersion ExchVer { get; set; }

        [NSetting(NSettingType.Default, Category = "Exchange", Description = "Gönderilen mesajların kopyasını sakla", SerializeName = "ExchSaveCopyForSent", DisplayName = "Mesaj Sakla")]
        [DataMember]
        public bool ExchSaveCopyForSent { get; set; }

        [NSetting(NSettingType.Default, Category = "Genel", Description = "Kullanıcı Adı", SerializeName = "UserName", DisplayName = "Kullanıcı Adı")]
        [DataMember]
        public string UserName { get; set; }

        /// <summary>
        /// The only member tagged NSettingType.Password, which marks it apart from the other string
        /// settings.
        /// </summary>
        [NSetting(NSettingType.Password, Category = "Genel", Description = "Şifre", SerializeName = "Password", DisplayName = "Şifre")]
        [DataMember]
        public string Password { get; set; }

        /// <summary>
        /// Starts at 0 here; NGlobalSettings sets it to 25 when it creates its MailSettings.
        /// </summary>
        [NSetting(NSettingType.Default, Category = "SMTP", Description = "Port Numarası", SerializeName = "ServerPort", DisplayName = "Port Numarası")]
        [DataMember]
        public int ServerPort { get; set; }

        [NSetting(NSettingType.Default, Category = "Genel", Description = "Konusuz Gönderime İzin Ver", SerializeName = "AllowNoSubject", DisplayName = "Konusuz Gönderime İzin Ver")]
        [DataMember]
        public bool AllowNoSubject { get; set; }

        [DataMember]
        [NSetting(NSettingType.Default, Category = "Genel", Description = "İçeriksiz Gönderime İzin Ver",SerializeName = "AllowNoContent", DisplayName = "İçeriksiz Gönderime İzin Ver")]
        public bool AllowNoContent { get; set; }

        [DataMember]
        [NSetting(NSettingType.Default, Category = "SMTP", Description = "SSL kullanımı", SerializeName = "UseSSL", DisplayName = "SSL Kullanımı")]
        public bool UseSsl { get; set; }

        /// <summary>
        /// From and OpenRelay give no SerializeName, unlike every other member of this class.
        /// </summary>
        [DataMember]
        [NSetting(NSettingType.Default, Category = "Genel", Description = "Kimden Bilgisi", DisplayName = "Kimden Bilgisi")]
        public string From { get; set; }

        [DataMember]
        [NSetting(NSettingType.Default, Category = "Genel", Description = "Açık Geçiş Sunucusu", DisplayName = "Açık Geçiş Sunucusu")]
        public bool OpenRelay { get; set; }
    }
}
