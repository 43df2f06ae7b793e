/*
 * Reads license configuration values, either from a native LicenseClient library or from a REST
 * license server, and works out that server's address from an XML file. The static fields AppPath,
 * IsLicenseServerRestServer and LicenseRestServerAddress are shared state that callers must set
 * first. The flag picks the source for every Get*Value call, AppPath is passed to each native
 * call, and the address is the base of every REST URL. REST reads go through GetRestValue, which
 * calls RestHelper and turns any failure into a default. Each Get*Value method then maps a missing
 * or unparsable answer to false, empty or zero.
 */
using Teltevex.Web.Client.Registration.Entity;
using ZENMETRA.Common.Localization.Resource;
using ZENMETRA.Common.Types.Patterns;
using ZENMETRA.Common.Utils.Extensions;
using ZENMETRA.Platform.Services.Client.Rest;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Xml;

namespace Teltevex.Web.Client.Registration.Helpers
{
    public static class LicenseHelper
    {
        /// <summary>
        /// Attribute names read from the XML file to build the REST address.
        /// </summary>
        private static string _ipAttributeName = "Ip";
        private static string _portAttributeName = "RestPort";
        private static string _fileName = "Logodb.xml";

        /// <summary>
        /// Passed by ref to every native call, so it must be set before any of them run.
        /// </summary>
        public static string AppPath;
        /// <summary>
        /// When false, values come from the native library; when true, they come from the REST
        /// server at LicenseRestServerAddress.
        /// </summary>
        public static bool IsLicenseServerRestServer = false;
        public static string LicenseRestServerAddress = string.Empty;

        /// <summary>
        /// Each native entry point takes the application path as an ANSI string. The value calls
        /// also take a flag number and return an int, a one-byte bool, or a bool plus a string
        /// result.
        /// </summary>
        [DllImport(@"..\..\RESTServis\LicenseClient.dll", EntryPoint = "License_LWCfgValue", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.I4)]
        public static extern int License_LWCfgValue([MarshalAs(UnmanagedType.LPStr)] ref string appPath, [MarshalAs(UnmanagedType.I4)] int flagNum);

        [DllImport(@"..\..\RESTServis\LicenseClient.dll", EntryPoint = "License_LWCfgFlag", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern Boolean License_LWCfgFlag([MarshalAs(UnmanagedType.LPStr)] ref string appPath, [MarshalAs(UnmanagedType.I4)] int flagNum);

        [DllImport(@"..\..\RESTServis\LicenseClient.dll", EntryPoint = "License_LWCfgString", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern Boolean License_LWCfgString([MarshalAs(UnmanagedType.LPStr)] ref string appPath, [MarshalAs(UnmanagedType.I4)] int flagNum, [MarshalAs(UnmanagedType.LPStr)] ref string res);

        [DllImport(@"..\..\RESTServis\LicenseClient.dll", EntryPoint = "License_LWCfgTest", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool License_LWCfgTest([MarshalAs(UnmanagedType.LPStr)] ref string appPath, [MarshalAs(UnmanagedType.LPStr)] ref string errMsg);

        public static Boolean TestService(ref string errMsg)
        {
            // Cleared first, so the caller sees an empty message unless the native test writes
            // one.
            errMsg = String.Empty;
            return License_LWCfgTest(ref AppPath, ref errMsg);
        }

        public static bool GetBoolValue(int flagNum)
        {
            bool isValid = false;
            if (!IsLicenseServerRestServer)
            {
                isValid = License_LWCfgFlag(ref AppPath, flagNum);
            }
            else
            {
                // Task.Run moves the async call onto the thread pool, so its awaits do not need
                // the caller's synchronization context while this thread blocks on Result.
                var result = Task.Run(() => { return GetRestValue<JObject>(flagNum, "flags/bool"); }).Result;
                if (result != null && result["value"].Assigned())
                {
                    // A value such as "True" or "false" parses; anything else, such as "1", leaves
                    // the result false.
                    if (!bool.TryParse(result["value"].ToString(), out isValid))
                    {
                        isValid = false;
                    }
                }
                else
                {
                    isValid = false;
                }
            }
            return isValid;
        }

        public static string GetStringValue(int flagNum)
        {
            // Seeded with 255 NUL characters before it is passed by ref to the native call. If
            // that call reports failure, the result is replaced by an empty string.
            string returnValue = new string('\0', 255);
            if (!IsLicenseServerRestServer)
            {
                if (!License_LWCfgString(ref AppPath, flagNum, ref returnValue))
                {
                    returnValue = String.Empty;
                }
            }
            else
            {
                var result = Task.Run(() => { return GetRestValue<JObject>(flagNum, "flags/text"); }).Result;
                // A missing reply and a missing value field both give an empty string.
                if (result.Assigned() && result["value"].Assigned())
                {
                    returnValue = result["value"].ToString();
                }
                else
                {
                    returnValue = String.Empty;
                }
            }
            return returnValue;
        }

        public static int GetIntegerValue(int flagNum)
        {
            int returnValue = 0;
            if (!IsLicenseServerRestServer)
            {
                returnValue = License_LWCfgValue(ref AppPath, flagNum);
            }
            else
            {
                var result = Task.Run(() => { return GetRestValue<JObject>(flagNum, "flags/numeric"); }).Result;
                if (result.Assigned() && result["value"].Assigned())
                {
                    // A numeric reply such as "42" gives 42. Text that is not a 32-bit integer, or
                    // a missing value, gives 0.
                    if (!Int32.TryParse(result["value"].ToString(), out returnValue))
                    {
                        returnValue = 0;
                    }
                }
                else
                {
                    returnValue = 0;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Builds the URL from LicenseRestServerAddress, the flag path and the flag number: with
        /// address A, path "flags/numeric" and flag 7, it calls A/flags/numeric/7. Only a reply
        /// without error is returned; an error reply or an exception falls through to the default
        /// below.
        /// </summary>
        public static async Task<T> GetRestValue<T>(int flagNum, string flagUrl)
        {
            try
            {
                var url = String.Format("{0}/{1}/{2}", LicenseRestServerAddress, flagUrl, flagNum);
                LogHelper.LogWrite("URL Call : " + url);
                var result = await RestHelper.Instance().RestServiceCall<T>(url, HttpMethod.Get, RestHelper.GetHeaderDefaultParameters());
                if (!result.HasError)
                {
                    return result.Result;
                }
            }
            catch
            {
                // An exception logs this line and then also the general failure line below.
                LogHelper.ErrorWrite(String.Format("{0} rest license server read failed with exception", flagUrl));
            }

            LogHelper.ErrorWrite(String.Format("{0} rest license server read failed", flagUrl));
            // For string, the caller gets an empty string rather than null. Other types get their
            // default, which is null for JObject, so callers must check for null.
            if (typeof(T) == typeof(string))
            {
                return (T)(object)String.Empty;
            }
            return default(T);
        }

        public static string GetLicenseRestServiceAddress(string paramAppPath = null, bool resolveIPFromName = true, string protocol = "http", string externalIPAddress = null)
        {
            string restServiceAddress = string.Empty;

            try
            {
                string logDBPath = Path.Combine(paramAppPath, _fileName);
                if (File.Exists(logDBPath))
                {
                    var doc = new XmlDocument();
                    doc.Load(logDBPath);

                    // Ip is read from the first child of the document's second top-level node. A
                    // missing attribute makes GetNamedItem return null, so the .Value access
                    // throws into the outer catch.
                    string licenseServerIp = doc.ChildNodes.Item(1).FirstChild.Attributes.GetNamedItem(_ipAttributeName).Value;

                    // A non-empty externalIPAddress replaces the address read from the file.
                    if (!String.IsNullOrEmpty(externalIPAddress))
                    {
                        licenseServerIp = externalIPAddress;
                    }

                    try
                    {
                        // A value without a dot is treated as a host name and resolved through
                        // DNS, and the first IPv4 address is used. For example, if "srv01"
                        // resolves to one IPv6 and one IPv4 address, the IPv4 one is chosen.
                        if (!licenseServerIp.Contains(".") & resolveIPFromName)
                        {
                            foreach (IPAddress ipAddress in Dns.GetHostAddresses(licenseServerIp))
                            {
                                if (ipAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                                {
                                    licenseServerIp = ipAddress.ToString();
                                    break;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed lookup is logged, and the unresolved name is kept in the
                        // address.
                        LogHelper.ErrorWrite("LicenseHelper : GetLicenseRestServiceAddress Name To IP Resolve error " + licenseServerIp);
                        LogHelper.ErrorWrite(ex.Message);
                    }

                    string licenseServerPort = doc.ChildNodes.Item(1).FirstChild.Attributes.GetNamedItem(_portAttributeName).Value;
                    restServiceAddress = string.Format("{0}://{1}:{2}", protocol, licenseServerIp, licenseServerPort);
                }
                else
                {
                    LogHelper.ErrorWrite("LicenseHelper : GetLicenseRestServiceAddress TeltevexDb.xml Not Found at path " + logDBPath);
                }
            }
            catch (Exception ex)
            {
                LogHelper.ErrorWrite("LicenseHelper : GetLicenseRestServiceAddress Error Inner Exception");
                LogHelper.ErrorWrite(ex.Message);
                restServiceAddress = String.Empty;
            }

            return restServiceAddress;
        }
    }
}
