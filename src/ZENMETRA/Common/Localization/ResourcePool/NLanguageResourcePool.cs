/*
 * Builds and queries an in-memory translation pool keyed by enum value names. Initialize stores
 * the provider and scans every assembly in the app domain, plus the extension assemblies the
 * provider returns, for NResourceEnumTypesAttribute. For each listed enum it reads the resx value
 * of every LanguageTypeEnum member, then adds database customizations. All items land in one cache
 * nested by bucket key (app type, version and tenant from the provider), language and translation
 * key, guarded by one lock, while a concurrent map records which assemblies were scanned. Lookups
 * scan the enum's assembly on first use and prefer tenant customizations over resx text.
 */
using ZENMETRA.Common.Localization.Attributes;
using ZENMETRA.Common.Types.Patterns;
using ZENMETRA.Common.Utils.Extensions;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using ZENMETRA.Common.Utils.Diagnostics.Tracing;
using ZENMETRA.Common.Localization.Exceptions;
using ZENMETRA.Common.ErrorRepository;
using ZENMETRA.Common.Localization.Extensions;
using System.Resources;
using System.Data;

namespace ZENMETRA.Common.Localization.ResourcePool
{
    /// <summary>
    /// Not: NLanguageResource.cs'den alınıp ortak kullanılacak şekle getirilmiştir.
    /// </summary>
    internal class NLanguageResourceAssemblyInfo
    {
        /// <summary>
        /// Pairs an assembly with the app type that its resx items should carry when Initialize
        /// loads it as an extension resource.
        /// </summary>
        public string AppType { get; private set; }
        public Assembly AssemblyData { get; private set; }

        public NLanguageResourceAssemblyInfo(string appType, Assembly assemblyData)
        {
            AppType = appType;
            AssemblyData = assemblyData;
        }
    }

    /// <summary>
    /// One language's slice of a cache bucket: each translation key maps to a list, because several
    /// assemblies or a tenant customization can supply the same key.
    /// </summary>
    internal class NLanguageResourcePoolLangItem
    {
        public Dictionary<string, List<NLanguageResourcePoolItem>> Translations { get; private set; }
        public LanguageTypeEnum Language { get; private set; }

        public NLanguageResourcePoolLangItem(LanguageTypeEnum lang)
        {
            Language = lang;
            Translations = new Dictionary<string, List<NLanguageResourcePoolItem>>();
        }
    }

    /// <summary>
    /// One translation for one key and language, either read from a resx file or from a
    /// LANGRESOURCECUSTOMIZATION row.
    /// </summary>
    internal class NLanguageResourcePoolItem
    {
        public int Id { get; set; }

        public string Key { get; set; }

        public string AppType { get; set; }

        public decimal? Version { get; set; }

        public LanguageTypeEnum LangType { get; set; }

        public Guid? TenantId { get; set; }

        public string Translation { get; set; }

        /// <summary>
        /// Set to true only by PutResourceItemToCustomCache, for items with a TenantId;
        /// GetResourcesOfThatKey then returns these in place of resx items.
        /// </summary>
        public bool IsCustomResource { get; set; }

        /// <summary>
        /// Used by TranslateFromResourcePool to prefer the translation that came from the same
        /// assembly as the enum being translated; database rows get the provider's assembly name.
        /// </summary>
        public string SourceAssemblyFullName { get; set; }


        public NLanguageResourcePoolItem()
        {
            IsCustomResource = false;
        }
    }

    internal static class NLanguageResourcePoolManager
    {
        /// <summary>
        /// Null until Initialize runs; CheckForInitialization treats null as "not initialized", and
        /// the bucket key, app type and version of every cached item come from this provider.
        /// </summary>
        private static INLanguageResourcePoolProvider _resourceProvider = null;
        #region caches
        /// <summary>
        /// Bucket key from GetAppVerTenantKey, then language, then translation key, then every item
        /// for that key. Both reads and writes happen under _nativeResourceCacheLock, since a plain
        /// Dictionary is used.
        /// </summary>
        private static Dictionary<string, Dictionary<LanguageTypeEnum, NLanguageResourcePoolLangItem>> _nativeResourceCache = new Dictionary<string, Dictionary<LanguageTypeEnum, NLanguageResourcePoolLangItem>>();
        /// <summary>
        /// Presence of an assembly means it has been scanned, even with a null value, so it is not
        /// scanned twice. The value lists the languages that have their own resource set, or is
        /// null when the assembly declares no resource enums.
        /// </summary>
        private static ConcurrentDictionary<Assembly, List<LanguageTypeEnum>> _initializedAssemblyList = new ConcurrentDictionary<Assembly, List<LanguageTypeEnum>>();

        /// <summary>
        /// _initializedAssemblyList'e atama yapılırken kullanılıyor
        /// </summary>
        private static readonly object _initializedAssemblyListLock = new object();
        /// <summary>
        /// _nativeResourceCache'e atama yapılırken ve okunurken kullanılıyor.
        /// </summary>
        private static readonly object _nativeResourceCacheLock = new object();
        #endregion caches

        #region public_methods

        public static void SetLanguageContext(ILanguageContext context)
        {
            NLanguageResourceManager.SetLanguageContext(context);
        }
        public static ILanguageContext GetLanguageContext()
        {
            return NLanguageResourceManager.GetLanguageContext();
        }

        /// <summary>
        /// The provider must be stored first, because scanning calls GetAppVerTenantKey and reads
        /// the app type and version from it. Domain assemblies are scanned before extensions, so an
        /// extension assembly that is already loaded in the domain is skipped by LoadAssembly and
        /// keeps the provider's app type rather than resInfo.AppType. Custom rows come last and are
        /// appended after the resx items.
        /// </summary>
        public static void Initialize(INLanguageResourcePoolProvider langResourceProvider)
        {
            _resourceProvider = langResourceProvider;
            LoadResourceAssemblies();

            var extensionResources = _resourceProvider.GetExtensionResources();

            if (extensionResources != null)
            {
                foreach (var resInfo in extensionResources)
                {
                    // LoadAssembly skips assemblies already scanned, so an extension assembly is
                    // read at most once.
                    LoadAssembly(resInfo.AssemblyData, resInfo.AppType);
                }
            }


            //Load resources from DB (custom resources)
            LoadCustomResourcesFromDb();
        }

        /// <summary>
        /// ot: N0006158 Resource pool'da çevirisi verilen veriyi programatik olarak getiren metod. Kullanılacağı yer NLanguageResource.Translate.cs içerindeki Translate metodu (Bütün katmanlardaki çevirileri alır.).
        /// Bu metod sadece atanmış olan .resx dosyası içindeki resource key'ini alıyor. Kendi içerinde bizim online.NLImages.cs 'deki gibi başka bir resource dosyasındaki resource adını almıyor.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="langType"></param>
        /// <returns></returns>
        public static List<NLanguageResourcePoolItem> GetResourcePoolTranslations(this Enum key, LanguageTypeEnum? langType = null)
        {
            // Throws ResPoolProviderNotInitialized here, unlike TranslateFromResourcePool, which
            // falls back instead.
            CheckForInitialization();

            if (langType == null)
            {
                langType = NLanguageResourceManager.GetLanguageContext().GetCurrentLanguage();
            }

            var assembly = key.GetType().Assembly;
            // Enums from assemblies loaded after Initialize are scanned on their first translation
            // request.
            LoadAssembly(assembly);//Eğer yüklenmemişse assembly'yi yükleyelim

            // Passing true collects the key from every bucket, not only the current app, version
            // and tenant, so the caller sees every candidate translation.
            var resPoolTranslations = InnerTranslate(key.ToString(), langType.Value, true);

            return resPoolTranslations;
        }

        /// <summary>
        /// Resolution order: no provider gives the plain NLanguageResource translation; otherwise
        /// the current bucket is searched, the item from the enum's own assembly wins, any other
        /// first item is the fallback, and "[?]" is returned when nothing is found.
        /// </summary>
        public static string TranslateFromResourcePool(this Enum key, LanguageTypeEnum? langType = null)
        {            
            if (!CheckForInitialization(false))
            {

                //Initialize edilmeden bu metod çağırılmış ise olabildiğince düzeltelim, bundan dolayı kullanıcı error ekranına yönlendirilmesin. 
                NTrace.Instance().Info(new Lazy<string>(() =>
                {
                    return new ResPoolProviderNotInitialized().Message;
                }));


                // Logged at Info level and answered from NLanguageResource so that a call made
                // before Initialize still produces text.
                return NLanguageResource.Translate(key);
            }

            if (langType == null)
            {
                langType = NLanguageResourceManager.GetLanguageContext().GetCurrentLanguage();
            }


            var assembly = key.GetType().Assembly;
            LoadAssembly(assembly);//Eğer yüklenmemişse assembly'yi yükleyelim


            // Only the current bucket is searched, so a key loaded under another app type, version
            // or tenant is not found here.
            var resPoolTranslations = InnerTranslate(key.ToString(), langType.Value);

            if (resPoolTranslations != null && resPoolTranslations.Count > 0)
            {
                var currentAsmFullName = assembly.FullName;


                // Example: keys with the same name from assemblies A and B in one bucket; an enum
                // from B gets B's text. When tenant customizations exist, GetResourcesOfThatKey
                // returns only those, whose source is the provider's assembly, so the first one is
                // usually taken.
                var resultItem = resPoolTranslations.Where(t => t.SourceAssemblyFullName == currentAsmFullName).FirstOrDefault();
                resultItem = resultItem.NotAssigned() ? resPoolTranslations[0] : resultItem;


                return resultItem.Translation;
            }

            return "[?]";
        }

        /// <summary>
        /// Writes rows straight to the database and leaves the in-memory cache unchanged; in this
        /// code, rows reach the cache only through LoadCustomResourcesFromDb during Initialize.
        /// Each item is inserted by its own command, so if one insert throws, the rows before it
        /// stay written.
        /// </summary>
        public static void AddCustomResourcesToDb(List<NLanguageResourcePoolItem> customResourceList)
        {
            CheckForInitialization();

            using (SqlConnection sqlConn = new SqlConnection(_resourceProvider.GetConnectionString()))
            {
                sqlConn.Open();

                foreach (var item in customResourceList)
                {
                    using (SqlCommand sqlComm = new SqlCommand("INSERT INTO LANGRESOURCECUSTOMIZATION (TRANSLATIONKEY, LANGTYPE, APPTYPE, VERSION, TENANTID, TRANSLATION) " +
                                                               "VALUES (@TRANSLATIONKEY, @LANGTYPE, @APPTYPE, @VERSION, @TENANTID, @TRANSLATION)"))
                    {
                        sqlComm.CommandType = CommandType.Text;
                        sqlComm.Connection = sqlConn;

                        sqlComm.Parameters.AddWithValue("@TRANSLATIONKEY", item.Key);
                        sqlComm.Parameters.AddWithValue("@LANGTYPE", (int)item.LangType);
                        sqlComm.Parameters.AddWithValue("@APPTYPE", item.AppType);
                        // Null Version and TenantId must be passed as DBNull.Value, because
                        // AddWithValue does not accept a C# null as an SQL NULL.
                        sqlComm.Parameters.AddWithValue("@VERSION", (object)item.Version ?? DBNull.Value);
                        sqlComm.Parameters.AddWithValue("@TENANTID", (object)item.TenantId ?? DBNull.Value);
                        sqlComm.Parameters.AddWithValue("@TRANSLATION", item.Translation);

                        sqlComm.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// ot: N0006720 Enum altındaki kodu da çeviri yanına eklenmesi için method eklendi. 19.10.2017
        /// </summary>
        /// <param name="key"></param>
        /// <param name="showErrorParanthesis"></param>
        /// <returns></returns>
        public static string TranslateWithErrCode(this Enum key, bool showErrorParanthesis = true)
        {
            // TranslateFromResourcePool is called without a language, so the current context
            // language is used, and the error-code text from ErrorCodeResMapper is appended
            // directly with no separator added here.
            return TranslateFromResourcePool(key) + (showErrorParanthesis ? ErrorCodeResMapper.GetErrorCodeString(key) : string.Empty);
        }

        /// <summary>
        /// ot: N0006598 Bu metod ile Localize edilmesini istediğiniz stringi direk öteleyebiliyorsunuz, mesela;
        ///                     "12345".TranslateLazy()
        ///                 diyerek çeviri map'indeki 12345 numaralı error'un çevrisini class import etmeden alabilirsiniz. 19.10.2017
        /// </summary>
        /// <param name="key"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static Lazy<string> TranslateLazy(this Enum key, bool showErrCodeIfExists = true, params object[] args)
        {
            // With no arguments, string.Format is skipped, so braces in a translation are not
            // parsed as format items.
            if (args.Assigned() && args.Length > 0)
            {
                // The translation is computed when Value is first read and then kept by Lazy, so
                // it uses the language context of that first read, not the one active when
                // TranslateLazy was called.
                return new Lazy<string>(() => string.Format(key.TranslateWithErrCode(showErrCodeIfExists), args));
            }
            else
            {
                return new Lazy<string>(() => key.TranslateWithErrCode(showErrCodeIfExists));
            }
        }

        /// <summary>
        /// Get a value and determine if the designated language is used by the system or not.
        /// </summary>
        /// <param name="langType"></param>
        /// <returns></returns>
        public static bool IsLanguageAvailable(LanguageTypeEnum langType, Assembly assembly = null)
        {
            // Before Initialize, every language is reported as available.
            if (!CheckForInitialization(false))
            {
                return true;
            }
            // For a scanned assembly, the answer comes from the languages that had their own
            // resource set; an assembly scanned without resource enums has a null list and answers
            // false.
            if (assembly != null && _initializedAssemblyList.ContainsKey(assembly))
            {
                var availableLanguages = _initializedAssemblyList[assembly];
                return availableLanguages != null && availableLanguages.Contains(langType);
            }
            else
            {
                // Without a scanned assembly, a language counts as available when the current
                // bucket holds any item for it. Since every enum value is cached for every
                // LanguageTypeEnum member, any bucket filled from resx holds all languages.
                string appVerTenant = GetAppVerTenantKey();
                Dictionary<LanguageTypeEnum, NLanguageResourcePoolLangItem> poolLangDic = null;
                lock (_nativeResourceCacheLock)
                {
                    if (_nativeResourceCache.TryGetValue(appVerTenant, out poolLangDic))
                    {
                        if (poolLangDic.ContainsKey(langType))
                        {
                            return true;
                        }
                        return false;
                    }
                }
                return false;
            }
        }
        #endregion public_methods

        #region private_methods

        /// <summary>
        /// Double-checked: the first ContainsKey avoids taking the lock for assemblies already
        /// scanned, and the second stops two threads from scanning the same assembly. If scanning
        /// throws, TryAdd is not reached, so the assembly is not recorded and is scanned again on
        /// the next call.
        /// </summary>
        private static void LoadAssembly(Assembly currAsm, string appType = null)
        {

            if (!_initializedAssemblyList.ContainsKey(currAsm))
            {
                lock (_initializedAssemblyListLock)
                {
                    if (!_initializedAssemblyList.ContainsKey(currAsm))
                    {

                        List<LanguageTypeEnum> availableLanguages = null;
                        LoadResourcesFromAssemblyInfo(currAsm, out availableLanguages, appType);
                        _initializedAssemblyList.TryAdd(currAsm, availableLanguages);
                    }
                }
            }
        }

        private static void LoadResourceAssemblies()
        {
            // Only assemblies already loaded into the domain at this moment are scanned; later
            // ones are picked up by LoadAssembly on first translation.
            Assembly[] loadedAssemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (var currAsm in loadedAssemblies)
            {
                LoadAssembly(currAsm);
            }
        }

        private static List<NLanguageResourcePoolItem> InnerTranslate(string key, LanguageTypeEnum langType, bool getAllAppsResources = false)
        {
            //Tüm app'lerden çeviri alınacak bunun için init de ki tüm cacheler gezilir. 
            //@getAllAppsResources - Bu property bir enum için birden fazla çeviri olması durumunda (bir app type enum'u için birden fazla çeviri olabilir.) hangisinin gösterileceği belli olmadığından dolayı eklendi. 
            if (getAllAppsResources)
            {
                // Buckets are visited in dictionary order under the lock, so the caller gets one
                // combined list with the customization filtering applied per bucket.
                List<NLanguageResourcePoolItem> totalResList = new List<NLanguageResourcePoolItem>();
                lock (_nativeResourceCacheLock)
                {
                    foreach (var appVerTenant in _nativeResourceCache.Keys)
                    {
                        totalResList.AddRange(GetResourcesOfThatKey(key, langType, appVerTenant));
                    }
                }

                return totalResList;
            }
            //Mevcut app (Provider üzerindeki appType(AppType+Version+TenantId)) üzerinden çeviri alınacak
            else
            {
                string appVerTenant = GetAppVerTenantKey();
                // The bucket key is computed from the provider before the lock is taken, so
                // provider calls do not run while the lock is held.
                lock (_nativeResourceCacheLock)
                    return GetResourcesOfThatKey(key, langType, appVerTenant);
            }
        }

        /// <summary>
        /// Callers hold _nativeResourceCacheLock.
        /// </summary>
        private static List<NLanguageResourcePoolItem> GetResourcesOfThatKey(string key, LanguageTypeEnum langType, string appKey)
        {
            Dictionary<LanguageTypeEnum, NLanguageResourcePoolLangItem> poolLangDic = null;
            if (_nativeResourceCache.TryGetValue(appKey, out poolLangDic))
            {
                NLanguageResourcePoolLangItem poolLangItem = null;
                if (poolLangDic.TryGetValue(langType, out poolLangItem))
                {
                    List<NLanguageResourcePoolItem> resultList = null;
                    if (poolLangItem.Translations.TryGetValue(key, out resultList))
                    {
                        // A tenant customization shadows every resx translation of the same key in
                        // this bucket. When at least one custom item exists, only custom items are
                        // returned. A copy is returned, since loading may append to the list.
                        var customPoolResults = resultList.Where(t => t.IsCustomResource).ToList();
                        if (customPoolResults.Count > 0)
                        {
                            return customPoolResults;
                        }
                        return resultList.ToList();
                    }
                }
            }
            return new List<NLanguageResourcePoolItem>();
        }

        /// <summary>
        /// Example: app type "Crm", version 2.5 and no tenant give "Crm_2.5_0", and an unassigned
        /// app type becomes "BaseApp". The version is formatted with the invariant culture, so
        /// every thread gets the same key, and a null version gives "Crm__0".
        /// </summary>
        private static string GetAppVerTenantKey()
        {
            var appType = _resourceProvider.GetAppType();
            var appVersion = _resourceProvider.GetAppVersion();
            var tenantId = _resourceProvider.GetTenantId();

            string appVerTenant = appType.Assigned() ? appType : "BaseApp";
            appVerTenant += FormattableString.Invariant($"_{appVersion}");
            appVerTenant += $"_{(tenantId.Assigned() ? tenantId.ToString() : "0")}";

            return appVerTenant;
        }

        private static void LoadCustomResourcesFromDb()
        {
            // Providers without a connection string get only resx translations.
            if (_resourceProvider.GetConnectionString().NotAssigned())
            {
                //Connection string kullanılmayan provider'larda custom resource'lar yüklenmiyor.
                return;
            }

            // Any failure while reading rows is written to the console and swallowed, so
            // Initialize finishes with the resx translations only and no row is cached, since
            // caching starts only after all rows are read.
            try
            {
                // All database items are stamped with the provider's assembly name, so an enum's
                // own assembly never matches them in TranslateFromResourcePool.
                string asmFullName = _resourceProvider.GetType().Assembly.FullName;
                List<NLanguageResourcePoolItem> customResourceList = new List<NLanguageResourcePoolItem>();

                using (SqlConnection sqlConn = new SqlConnection(_resourceProvider.GetConnectionString()))
                {
                    sqlConn.Open();

                    // Only rows for the provider's current app type, version and tenant are read,
                    // matching the bucket that PutResourceItemToNativeCache will use.
                    using (SqlCommand sqlComm = new SqlCommand("select * from LANGRESOURCECUSTOMIZATION where APPTYPE = @appType and VERSION = @version and TENANTID = @tenantId", sqlConn))
                    {
                        sqlComm.Parameters.Add(new SqlParameter("@appType", _resourceProvider.GetAppType()));
                        sqlComm.Parameters.Add(new SqlParameter("@version", _resourceProvider.GetAppVersion()));
                        sqlComm.Parameters.Add(new SqlParameter("@tenantId", _resourceProvider.GetTenantId()));

                        var reader = sqlComm.ExecuteReader();

                        while (reader.Read())
                        {
                            NLanguageResourcePoolItem poolItem = new NLanguageResourcePoolItem();
                            poolItem.AppType = (string)reader["APPTYPE"];
                            poolItem.Id = (int)reader["ID"];
                            poolItem.Key = (string)reader["TRANSLATIONKEY"];
                            poolItem.LangType = (LanguageTypeEnum)reader["LANGTYPE"];
                            poolItem.Translation = (string)reader["TRANSLATION"];
                            poolItem.Version = (decimal)reader["VERSION"];
                            poolItem.TenantId = (Guid?)reader["TENANTID"];
                            poolItem.SourceAssemblyFullName = asmFullName;

                            customResourceList.Add(poolItem);
                        }
                    }
                }

                if (customResourceList != null)
                {
                    foreach (var item in customResourceList)
                    {
                        // Rows with a TenantId are marked as custom and then shadow the resx items
                        // of the same key and language in the current bucket.
                        PutResourceItemToCache(item);
                    }

                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error initializing custom resources.." + Environment.NewLine + Utils.Diagnostics.Tracing.NTraceUtils.GetExceptionMessageWithStackTrace(ex));
            }
        }

        private static void LoadResourcesFromAssemblyInfo(Assembly assembly, out List<LanguageTypeEnum> availableLanguages, string appType = null)
        {
            // Inherited attributes are not considered; an assembly can carry several
            // NResourceEnumTypesAttribute instances, each listing several enum types.
            var nLangResources = assembly.GetCustomAttributes(typeof(NResourceEnumTypesAttribute), false);

            // Stays null when the assembly has no NResourceEnumTypesAttribute. With several enum
            // types, it holds every language that any of them has.
            availableLanguages = null;

            foreach (NResourceEnumTypesAttribute tLangRes in nLangResources)
            {
                Type[] resourceTypes = tLangRes.ResourceTypes;
                foreach (var enumType in resourceTypes)
                {
                    List<LanguageTypeEnum> enumLanguages;
                    BindTypeResxDataToCache(appType, assembly, enumType, out enumLanguages);
                    // Example: one enum with resource sets for English and Turkish and another
                    // with only English gives English and Turkish after the union.
                    availableLanguages = availableLanguages.Assigned() ? availableLanguages.Union(enumLanguages).ToList() : enumLanguages;
                }
            }
        }


        /// <summary>
        /// Every enum type listed by the assembly must carry NLanguageResourceAttribute naming its
        /// resx designer type, otherwise scanning stops with ArgumentNullException and the assembly
        /// stays unrecorded in _initializedAssemblyList.
        /// </summary>
        private static void BindTypeResxDataToCache(string appType, Assembly assemblyInfo, Type enumType, out List<LanguageTypeEnum> availableLanguages)
        {
            Attribute resAtt = enumType.GetCustomAttribute(typeof(NLanguageResourceAttribute), false);
            if (resAtt == null)
            {
                throw new ArgumentNullException(String.Format("Hata: {0} enum'ı için NLanguageResourceAttribute 'u kullanılarak bir adet resource dosyası tanımlanmalıdır.", enumType.ToString()));
            }

            Type resxType = ((NLanguageResourceAttribute)resAtt).Type;

            // The resx type is looked up by full name inside the scanned assembly, and the
            // ResourceManager is built from that type's name and assembly.
            var typeInfo = assemblyInfo.GetType(resxType.FullName);
            ResourceManager rm = new ResourceManager(typeInfo.FullName, typeInfo.Assembly);

            var enumValues = Enum.GetValues(enumType);
            var languages = Enum.GetValues(typeof(LanguageTypeEnum));

            availableLanguages = new List<LanguageTypeEnum>();

            //Add available languages into list.
            foreach (LanguageTypeEnum item in languages)
            {
                var cultureInfo = item.ToCultureInfo();
                // With tryParents set to false, only a resource set belonging to exactly this
                // culture counts, so a language served only by the neutral fallback is not listed
                // as available.
                var set = rm.GetResourceSet(cultureInfo, true, false);
                if (set.Assigned())
                {
                    availableLanguages.Add(item);
                }
            }

            //Load all enums and fill all language posibilities into enum's space.
            foreach (var enumVal in enumValues)
            {
                // Every enum value gets an item for every LanguageTypeEnum member, even for
                // languages without their own resource set.
                foreach (LanguageTypeEnum lang in languages)
                {
                    var cult = lang.ToCultureInfo();
                    var resKey = enumVal.ToString();
                    // GetString falls back through parent cultures to the neutral resources, so a
                    // missing language usually gets the neutral text; the result is null when the
                    // key is absent everywhere, and that null is still cached.
                    var trans = rm.GetString(resKey, cult);

                    NLanguageResourcePoolItem newResItem = new NLanguageResourcePoolItem();
                    // An explicit app type comes only from an extension resource; otherwise the
                    // provider's app type is stamped on the item.
                    newResItem.AppType = appType == null ? _resourceProvider.GetAppType() : appType;
                    newResItem.Key = resKey;
                    newResItem.LangType = lang;
                    newResItem.Translation = trans;
                    // The version always comes from the provider, and TenantId is left null, so
                    // resx items always go to the native path.
                    newResItem.Version = _resourceProvider.GetAppVersion();
                    newResItem.SourceAssemblyFullName = assemblyInfo.FullName;

                    PutResourceItemToCache(newResItem);
                }
            }
        }

        /// <summary>
        /// TenantId'si olan kayıtlar custom resource olarak işaretlenip cache'e konuyor,
        /// diğerleri native olarak konuyor.
        /// </summary>
        /// <param name="newResItem"></param>
        private static void PutResourceItemToCache(NLanguageResourcePoolItem newResItem)
        {
            // A null TenantId here means a resx item or a database row without a tenant; either
            // way the item goes into the same cache, and only the IsCustomResource flag differs.
            if (newResItem.TenantId != null)
            {
                PutResourceItemToCustomCache(newResItem);
            }
            else
            {
                PutResourceItemToNativeCache(newResItem);
            }
        }

        private static void PutResourceItemToCustomCache(NLanguageResourcePoolItem newResItem)
        {
            newResItem.IsCustomResource = true;
            PutResourceItemToNativeCache(newResItem);
        }

        /// <summary>
        /// The bucket key comes from the provider's current context, not from the item's own
        /// AppType, Version or TenantId. So all items loaded in one context share one bucket, and
        /// appending keeps every duplicate of a key in insertion order.
        /// </summary>
        private static void PutResourceItemToNativeCache(NLanguageResourcePoolItem newResItem)
        {
            // Computed before the lock, like in InnerTranslate, so no provider call runs while the
            // lock is held.
            string appVerTenant = GetAppVerTenantKey();

            lock (_nativeResourceCacheLock)
            {
                Dictionary<LanguageTypeEnum, NLanguageResourcePoolLangItem> poolLangDic = null;
                if (_nativeResourceCache.TryGetValue(appVerTenant, out poolLangDic))
                {
                    NLanguageResourcePoolLangItem poolLangItem = null;
                    if (poolLangDic.TryGetValue(newResItem.LangType, out poolLangItem))
                    {
                        List<NLanguageResourcePoolItem> resultList = null;
                        if (poolLangItem.Translations.TryGetValue(newResItem.Key, out resultList))
                        {
                            resultList.Add(newResItem);
                        }
                        else
                        {
                            resultList = new List<NLanguageResourcePoolItem>();
                            resultList.Add(newResItem);
                            poolLangItem.Translations.Add(newResItem.Key, resultList);
                        }
                    }
                    else
                    {
                        poolLangItem = new NLanguageResourcePoolLangItem(newResItem.LangType);
                        List<NLanguageResourcePoolItem> resultList = new List<NLanguageResourcePoolItem>();
                        resultList.Add(newResItem);
                        poolLangItem.Translations.Add(newResItem.Key, resultList);
                        poolLangDic.Add(newResItem.LangType, poolLangItem);
                    }
                }
                else
                {
                    // The first item for a new bucket creates the whole chain of bucket, language
                    // slice and key list in one step.
                    poolLangDic = new Dictionary<LanguageTypeEnum, NLanguageResourcePoolLangItem>();

                    NLanguageResourcePoolLangItem poolLangItem = new NLanguageResourcePoolLangItem(newResItem.LangType);
                    List<NLanguageResourcePoolItem> resultList = new List<NLanguageResourcePoolItem>();
                    resultList.Add(newResItem);
                    poolLangItem.Translations.Add(newResItem.Key, resultList);
                    poolLangDic.Add(newResItem.LangType, poolLangItem);

                    _nativeResourceCache.Add(appVerTenant, poolLangDic);
                }
            }
        }

        /// <summary>
        /// The default of throwing suits operations that cannot go on without a provider; callers
        /// that pass false choose a fallback themselves, such as returning true or using
        /// NLanguageResource.
        /// </summary>
        internal static bool CheckForInitialization(bool throwException = true)
        {
            if (_resourceProvider == null)
            {
                if (throwException)
                {
                    throw new ResPoolProviderNotInitialized();
                }
                return false;
            }

            return true;
        }
        #endregion private_methods
    }

}
