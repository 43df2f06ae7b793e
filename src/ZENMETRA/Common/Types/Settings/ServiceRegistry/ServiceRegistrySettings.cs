/*
 * Holds service registry options as a serializable data contract, with NSetting metadata on each
 * property for display and serialization, and sets defaults in the constructor.
 */
using ZENMETRA.Common.Types.Trace;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace ZENMETRA.Common.Types.Settings.ServiceRegistry
{
    /// <summary>
    /// The class-level DisplayName and Category are standard ComponentModel attributes, separate
    /// from the per-property NSetting metadata.
    /// </summary>
    [DisplayName(@"Servis Kayıtçı Ayarları")]
    [Category("Genel")]

    [DataContract(Name = "ServiceRegistrySettings", Namespace = "http://www.zenmetra-framework.example/ZENMETRA/")]
    internal class ServiceRegistrySettings
    {
        [DataMember]
        [NSetting(NSettingType.Default, Category = "Genel", Description = "Uygulama için servis kayıtçısı isteklerini başlatır", SerializeName = "EnableServiceRegistery", DisplayName = "Servis Kayıtçısını Başlat")]
        public bool EnableServiceRegistry { get; set; }

        [DataMember]
        [NSetting(NSettingType.Default, Category = "Genel", Description = "Uygulama için servis kayıtçısı tipini belirler", SerializeName = "ServiceRegistryType", DisplayName = "Servis Kayıtçısı Tipi")]
        public ServiceRegistryTypes ServiceRegistryType { get; set; }

        /// <summary>
        /// Its own description gives the heartbeat interval in seconds.
        /// </summary>
        [DataMember]
        [NSetting(NSettingType.Default, Category = "Genel", SerializeName = "HeartBeatInterval", Description = "Servis kayıtçısı için kalp atışı zaman aralığını (saniye) belirler", DisplayName = "Periyodik Kayıtlanma Zaman Aralığı")]
        public int HeartBeatInterval { get; set; }

        [DataMember]
        [NSetting(NSettingType.Default, Category = "Genel", SerializeName = "ServiceRegistryAddr", Description = "Servis kayıtçısı adresi", DisplayName = "Servis Kayıtçısı Adresi")]
        public string ServiceRegistryAddr { get; set; }

        /// <summary>
        /// Its description also gives the eviction duration in seconds. With the defaults, 60 is
        /// twice the 30-second heartbeat.
        /// </summary>
        [DataMember]
        [NSetting(NSettingType.Default, Category = "Genel", SerializeName = "EvictionDurationInSecs", Description = "Heartbeat gelmediği zaman servisin kayıtçıdan silinme süresini (saniye) belirler", DisplayName = "Servis Kaydı Silinmesi Süresi")]
        public int EvictionDurationInSecs { get; set; }


        /// <summary>
        /// The class has no explicit base type, so base() calls the object constructor.
        /// </summary>
        public ServiceRegistrySettings() : base()
        {
            // The registry starts disabled, so the type, address and timing below are only
            // defaults until it is turned on.
            this.EnableServiceRegistry = false;
            this.ServiceRegistryType = ServiceRegistryTypes.EurekaServer;
            this.HeartBeatInterval = 30;
            this.ServiceRegistryAddr = "http://localhost:8761/eureka/";
            this.EvictionDurationInSecs = 60;

        }
    }
}
