/*
 * Holds the tracing configuration: level, console, file and event log switches, file size and
 * count limits, and event log names. The constructor sets working defaults. Each property carries
 * an NSettingAttribute with its category, label, description and the serialized key it is stored
 * under. NSettingAttribute.GetSettingsAttribute can read these back together with any NSettings*
 * attributes.
 */
using System.Reflection;
using System.Runtime.Serialization;
using ZENMETRA.Common.Types.Trace;

namespace ZENMETRA.Common.Types.Settings
{
    /// <summary>
    /// DataContractSerializer does not run this class's constructor when deserializing. Members
    /// missing from the stored data therefore come back as their type defaults (false, 0, null),
    /// not as the values set below.
    /// </summary>
    [DataContract(Name = "NTraceSettings", Namespace = "http://www.vendor.example/ZENMETRA/")]
    internal class NTraceSettings
    {
        /// <summary>
        /// A method for set a default value for tracing properties
        /// </summary>
        public NTraceSettings()
        {
            // EnableConsoleLog and EnableFileLog are not set here, so both start as false while
            // event logging starts enabled.
            TraceLevel = NTraceLevel.Error;
            FileLogPath = "Log\\Log";
            AutoFlush = true;
            // These numbers and the DefaultValue strings on the FileMaxSize and FileMaxCount
            // attributes are kept separately, so changing one side means changing the other.
            FileMaxSize = 10;
            FileMaxCount = 10;
            EnableEventLog = true;
            EventLogApplicationName = "Vendor Group";
            // GetEntryAssembly can return null, for instance when the code is called from
            // unmanaged code, and a fixed source name is used then.
            EventLogSourceName = Assembly.GetEntryAssembly() == null ? "Default Source Name" : Assembly.GetEntryAssembly().GetName().Name;
        }

        [DataMember]
        [NSetting(NSettingType.Default, Category = "İzleme", Description = "İzleme detayının ne seviyede yapılacağını belirtir.", SerializeName = "ntrace.level", DisplayName = "İzleme Detayı")]
        public NTraceLevel TraceLevel { get; set; }

        [DataMember]
        [NSetting(NSettingType.Default, Category = "İzleme", Description = "Otomatik Temizleme", SerializeName = "ntrace.autoflush", DisplayName = "Otomatik Temizleme", DefaultValue = "true")]
        public bool AutoFlush { get; set; }

        [DataMember]
        [NSetting(NSettingType.Default, Category = "İzleme", Description = "Konsol izlemeyi aktif/pasif hale getirir.", SerializeName = "ntrace.enableconsolelog", DisplayName = "Konsoldan İzleme")]
        public bool EnableConsoleLog { get; set; }

        [DataMember]
        [NSetting(NSettingType.Default, Category = "İzleme", Description = "Dosya izlemeyi aktif/pasif hale getirir.", SerializeName = "ntrace.enablefilelog", DisplayName = "Dosyadan İzleme")]
        public bool EnableFileLog { get; set; }

        /// <summary>
        /// Visible = false keeps the path as a stored setting while marking it hidden.
        /// </summary>
        [DataMember]
        [NSetting(NSettingType.Default, Category = "İzleme", Description = "Log dosya yolu", SerializeName = "ntrace.logfilepath", DisplayName = "Dosya Yolu", Visible = false)]
        public string FileLogPath { get; set; }

        [DataMember]
        [NSetting(NSettingType.Default, Category = "İzleme", Description = "Maksimum dosya boyutu", SerializeName = "ntrace.filemaxsize", DisplayName = "Maks. Dosya Boyutu", DefaultValue = "10")]
        public int FileMaxSize { get; set; }

        [DataMember]
        [NSetting(NSettingType.Default, Category = "İzleme", Description = "Maksimum dosya sayısı", SerializeName = "ntrace.filemaxcount", DisplayName = "Maks. Dosya Sayısı", DefaultValue = "10")]
        public int FileMaxCount { get; set; }

        [DataMember]
        [NSetting(NSettingType.Default, Category = "İzleme", Description = "Olay görüntüleyici izlemeyi aktif/pasif hale getirir.", SerializeName = "ntrace.enableeventlog", DisplayName = "Olay Görüntüleyiciden İzleme")]
        public bool EnableEventLog { get; set; }

        [DataMember]
        [NSetting(NSettingType.Default, Category = "İzleme", Description = "Olay Görüntüleyici Uygulama Adı", SerializeName = "ntrace.eventlogappname", DisplayName = "Olay Görüntüleyiciden Uygulama Adı")]
        public string EventLogApplicationName { get; set; }

        [DataMember]
        [NSetting(NSettingType.Default, Category = "İzleme", Description = "Olay Görüntüleyici Kaynak Adı", SerializeName = "ntrace.eventlogsourcename", DisplayName = "Olay Görüntüleyiciden Kaynak Adı")]
        public string EventLogSourceName { get; set; }
    }
}
