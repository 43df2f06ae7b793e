/*
 * Holds the top-level settings, a nested MailSettings object and two cloud-control service values,
 * as data contract members tagged with NSetting metadata. The class-level Category and DisplayName
 * attributes describe the class to component-model consumers.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using ZENMETRA.Common.Types.Mail;

namespace ZENMETRA.Common.Types.Settings.Globals
{
    [Category("Genel")]
    [DataContract(Name = "NGlobalSettings", Namespace = "http://www.teltevex.com.tr/ZENMETRA/")]
    [DisplayName("Genel Ayarlar")]
    internal class NGlobalSettings
    {
        [DataMember]
        [NSetting(NSettingType.Mail, Category = "Genel", Description = "E-Posta Ayarları", SerializeName = "MailSettings", DisplayName = "E-Posta Ayarları", Readonly = false)]
        public MailSettings MailSettings { get; set; }

        [DataMember]
        [NSetting(NSettingType.Default, Category = "Genel", Description = "Lisanslama ve authorization işlevleri için Cloud Control servisi kullanımı", SerializeName = "UseCloudControlService", DisplayName = "Cloud Control Servisi Kullan")]
        public bool UseCloudControlService { get; set; }

        [DataMember]
        [NSetting(NSettingType.Default, Category = "Genel", Description = "Cloud Control Servis Adresi", SerializeName = "CloudControlServiceAddr", DisplayName = "Cloud Control Servis Adresi", Readonly = false)]
        public string CloudControlServiceAddr { get; set; }

        public static Guid GetAppId()
        {
            return Guid.Empty;
        }

        public NGlobalSettings()
        {
            // DataContractSerializer does not run constructors when it reads an object, so these
            // defaults apply only to instances made with new; a deserialized object without a
            // MailSettings element keeps it null.
            MailSettings = new MailSettings()
            {
                DefaultClient = MailClientType.Exchange,
                ServerPort = 25
            };
            
            CloudControlServiceAddr = string.Empty;
            UseCloudControlService = false;
        }
    }
}
