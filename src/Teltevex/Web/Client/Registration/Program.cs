/*
 * Console entry point that sets up a web application profile and licence from appSettings. It
 * returns 0 on success and a negative code on failure. "encrypt user [password]" stores encrypted
 * credentials and exits, and "decrypt" prints them. Every other call first deactivates the current
 * licence; "deactivate" then stops. "activate" reads the configuration and only activates the
 * licence. Any other input also creates the profile and sets the manager tab visibility before
 * activation. All values gather in one ConfigModel that the helpers fill by ref.
 */
using Teltevex.Web.Client.Registration.Entity;
using Teltevex.Web.Client.Registration.Helpers;
using ZENMETRA.Common.Types.Patterns;
using ZENMETRA.Common.Utils.Extensions;
using System;
using System.IO;
using System.Net.Http;
using Cybele.Thinfinity.Settings.VirtualUI;

namespace Teltevex.Web.Client.Registration
{
    class Program
    {
        /// <summary>
        /// Main
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        static int Main(string[] args)
        {
            ConfigModel configModel = new ConfigModel();
            try
            {
                // The first word is trimmed and compared without case. Two- or three-argument
                // calls whose first word is not "encrypt" fall through to the deactivate path
                // below.
                if (args.Length == 3 || args.Length == 2)
                {
                    if (args[0].Trim().ToLower() == "encrypt")
                    {
                        if (args.Length == 3)
                        {
                            ConfigHelper.UpdateAppSettings("USER_NAME", EncryptionHelper.EncryptClear(args[1]));
                            ConfigHelper.UpdateAppSettings("PASSWORD", EncryptionHelper.EncryptClear(args[2]));
                            return 0;

                        }
                        else if (args.Length == 2)
                        {
                            // UpdateAppSettings only replaces existing keys, so USER_NAME and
                            // PASSWORD must already be in the config file for these writes to take
                            // effect.
                            ConfigHelper.UpdateAppSettings("USER_NAME", EncryptionHelper.EncryptClear(args[1]));
                            ConfigHelper.UpdateAppSettings("PASSWORD", "");
                            return 0;
                        }
                        else
                        {
                            return -501;
                        }

                    }
                }
                //if decrypt for reading username and password
                if (args.Length == 1 && args[0].Trim().ToLower() == "decrypt")
                {
                    // fromDecrypt skips the VIRTUAL_PATH, NAME and path checks so the credentials
                    // can be shown without a full configuration. USER_NAME is still required.
                    GetConfigurationValues(ref configModel, true);
                    Console.WriteLine("USER_NAME :" + configModel.UserName);
                    Console.WriteLine("PASSWORD  :" + configModel.Password);
                    return 0;
                }

                // Logging is initialized only on this path; the encrypt and decrypt modes above
                // run without it.
                LogHelper.Init();
                LogHelper.LogWrite("Deactivate İşlemi Başladı.");
                // Deactivation runs before the mode check, so "activate" and plain runs also
                // release the existing licence first.
                RegistrationHelper.DeactivateLicense();
                LogHelper.LogWrite("Deactivate İşlemi Bitti.");
                if (args.Length == 1 && args[0].Trim().ToLower() == "deactivate")
                {

                    return 0;
                }
                ///konfigürasyon değerleri okunuyor.
                var configResult = GetConfigurationValues(ref configModel);
                // The configuration codes (-101, -107 to -110) become the process exit code
                // unchanged.
                if (configResult < 0)
                {
                    return configResult;
                }

                //Lansman Wings Vuı Lisans Activasyonu için servis entegreli çalıştırılmak için
                if (args.Length == 1 && args[0].Trim().ToLower() == "activate")
                {
                    LogHelper.LogWrite("Aktivasyon İşlemi Başladı.");
                }
                else
                {
                    ///uygulama kayıt ediliyor.
                    LogHelper.LogWrite("Uygulama kayıt edilmeye başlandı.");

                    RegistrationHelper.CreateProfile(configModel);
                    LogHelper.LogWrite("Uygulama kayıt edildi.");
                    LogHelper.LogWrite("Manager ekran görünürlük ayarları yapılıyor.");

                    // Each manager tab is read from its own appSettings key; a failure on one tab
                    // is logged and does not stop the rest.
                    SetVisibilityOf("SHOW_APP_TAB", ServerSection.SRVSEC_APPLICATIONS);
                    SetVisibilityOf("SHOW_GENERAL_TAB", ServerSection.SRVSEC_GENERAL);
                    SetVisibilityOf("SHOW_RDS_TAB", ServerSection.SRVSEC_RDS);
                    SetVisibilityOf("SHOW_LICENSE_TAB", ServerSection.SRVSEC_LICENSES);
                    LogHelper.LogWrite("Manager ekran görünürlük ayarları yapıldı.");
                }
            }
            catch (Exception ex)
            {
                // Failures in this first stage give -102 and failures in activation give -103, so
                // the exit code shows which stage failed.
                LogHelper.ErrorWrite(ex.Message);
                return -102;
            }
            try
            {
                // A missing serial or customer id means a trial install: the run succeeds with 0
                // and no activation.
                if (string.IsNullOrEmpty(configModel.Serial) || string.IsNullOrEmpty(configModel.CustomerId))
                {
                    LogHelper.LogWrite("Deneme Sürümü olarak kurulum gerçekleştirildi.");
                    return 0;
                }
                // The serial is decrypted in the clear format here, whichever source filled it:
                // appSettings or the licence store.
                configModel.Serial = EncryptionHelper.DecryptClear(configModel.Serial);
                LogHelper.LogWrite("Lisans Aktive ediliyor.");
                LogHelper.LogWrite("customerId : " + configModel.CustomerId);
                LogHelper.LogWrite("serial: " + (string.IsNullOrEmpty(configModel.Serial) ? string.Empty : "****"));
                var isActivated = RegistrationHelper.ActivateLicense(configModel.CustomerId, configModel.Serial);
                if (isActivated == false)
                {
                    return -106;
                }
            }
            catch (Exception ex)
            {
                LogHelper.ErrorWrite(ex.Message);
                return -103;
            }
            return 0;
        }
        public static void SetVisibilityOf(string tabName, ServerSection section)
        {
            try
            {
                string value = ConfigHelper.GetConfigValue(tabName);
                bool result = false;
                // A missing or non-boolean value shows the tab; only text that parses as false
                // hides it. For example, "False" hides the tab and "no" shows it.
                if (!bool.TryParse(value, out result))
                {
                    LogHelper.LogWrite(tabName + " görünürlük açıldı.");
                    RegistrationHelper.ShowAppTab(section);

                }
                else
                {

                    if (result)
                    {
                        RegistrationHelper.ShowAppTab(section);
                        LogHelper.LogWrite(tabName + " görünürlük açıldı.");
                    }
                    else
                    {
                        RegistrationHelper.HideAppTab(section);
                        LogHelper.LogWrite(tabName + " görünürlük kapatıldı.");
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.ErrorWrite(ex.Message);
            }

        }
        /// <summary>
        /// GetConfigurationValues
        /// </summary>
        /// <param name="_Model"></param>
        /// <returns></returns>
        public static int GetConfigurationValues(ref ConfigModel _Model, bool fromDecrypt = false)
        {

            try
            {
                LogHelper.LogWrite("Konfigürasyon Bilgileri Okunmaya başlandı.");
                _Model.VirtualPath = ConfigHelper.GetConfigValue("VIRTUAL_PATH");
                // Required values are checked in this order with these codes: VIRTUAL_PATH gives
                // -107, NAME -108, paths -109 and USER_NAME -110. Any exception gives -101.
                if (string.IsNullOrEmpty(_Model.VirtualPath) && fromDecrypt == false)
                {
                    LogHelper.ErrorWrite("Virtual Path parametresi boş olamaz.");
                    return -107;
                }

                _Model.WingsApp = ConfigHelper.GetWingsApps();
                _Model.ProfileName = ConfigHelper.GetConfigValue("NAME");
                if (string.IsNullOrEmpty(_Model.ProfileName) && fromDecrypt == false)
                {
                    LogHelper.ErrorWrite("Name parametresi boş olamaz.");
                    return -108;
                }
                _Model.StartDirectory = ConfigHelper.GetConfigValue("START_DIR");
                _Model.FileName = ConfigHelper.GetConfigValue("FILE_NAME");
                _Model.HomePage = ConfigHelper.GetConfigValue("HOME_PAGE");
                var port = ConfigHelper.GetConfigValue("PORT");

                // The path fields are passed by ref, so they must be fields of ConfigModel and not
                // properties. DefinePaths fills them from one another before anything later uses
                // them.
                if (!ConfigHelper.DefinePaths(ref _Model.StartDirectory, ref _Model.FileName, ref _Model.HomePage) && fromDecrypt == false)
                {
                    LogHelper.ErrorWrite("File Name parametresi boş olamaz.");
                    return -109;
                }
                _Model.Icon = ConfigHelper.GetConfigValue("ICON");
                _Model.Argument = ConfigHelper.GetConfigValue("ARGUMENT");
                var strIdleTimeOut = ConfigHelper.GetConfigValue("IDLE_TIMEOUT");
                var strProfileType = ConfigHelper.GetConfigValue("PROFILE_TYPE");
                var strEnabled = ConfigHelper.GetConfigValue("ENABLED");
                var strIsDefault = ConfigHelper.GetConfigValue("ISDEFAULT");
                var screenResolution = ConfigHelper.GetConfigValue("SCREEN_RESOLUTION");
                _Model.Serial = ConfigHelper.GetConfigValue("SERIAL");
                _Model.CustomerId = ConfigHelper.GetConfigValue("CUSTOMERID");
                var serialFlag = ConfigHelper.GetConfigValue("SERIAL_FLAG");
                var customerFlag = ConfigHelper.GetConfigValue("CUSTOMERID_FLAG");
                _Model.UserName = ConfigHelper.GetConfigValue("USER_NAME");

                // Checked even in decrypt mode; the message also goes to the console so the
                // command line user sees it.
                if (string.IsNullOrEmpty(_Model.UserName))
                {
                    Console.WriteLine("Username parametresi boş olamaz.");
                    LogHelper.ErrorWrite("Username parametresi boş olamaz.");
                    return -110;
                }
                else
                {
                    _Model.UserName = EncryptionHelper.DecryptClear(_Model.UserName);
                }
                _Model.Password = ConfigHelper.GetConfigValue("PASSWORD");
                // An empty password stays empty instead of going through DecryptClear.
                if (!string.IsNullOrEmpty(_Model.Password))
                {
                    _Model.Password = EncryptionHelper.DecryptClear(_Model.Password);
                }

                LogHelper.LogWrite("Konfigürasyon Bilgileri Okundu.");
                ConfigHelper.ParseBool(strEnabled, ref _Model.Enabled);
                ConfigHelper.ParseBool(strIsDefault, ref _Model.IsDefault);
                ConfigHelper.ParseInt(strIdleTimeOut, ref _Model.IdleTimeout);
                ConfigHelper.ParseInt(port, ref _Model.Port);
                // Defaults when missing or unparsable: resolution 1, profile type 0. The casts
                // below keep any integer, even one no enum member names.
                int resolution = 1;
                int profileType = 0;
                ConfigHelper.ParseInt(screenResolution, ref resolution);
                ConfigHelper.ParseInt(strProfileType, ref profileType);
                _Model.ScreenResolution = (ScreenResolution)resolution;
                _Model.ProfileType = (ProfileKind)profileType;
                // When both flag keys are present, the licence store replaces SERIAL and
                // CUSTOMERID. Otherwise the same keys read above are read again.
                if (serialFlag.Assigned() && customerFlag.Assigned())
                {
                    ConfigHelper.ParseInt(serialFlag, ref _Model.Serial_Flag);
                    ConfigHelper.ParseInt(customerFlag, ref _Model.CustomerId_Flag);
                    // This call must come first, because GetLicenseValues uses the
                    // RestServiceAddress it sets.
                    GetRestServiceAddress(ref _Model);
                    GetLicenseValues(ref _Model);
                }
                else
                {
                    _Model.Serial = ConfigHelper.GetConfigValue("SERIAL");
                    _Model.CustomerId = ConfigHelper.GetConfigValue("CUSTOMERID");
                }
                LogHelper.LogWrite("Konfigürasyon Değerlerinin dönüşümü tamamlandı.");
                return 0;

            }
            catch (Exception ex)
            {
                LogHelper.ErrorWrite(ex.Message);
                return -101;
            }

        }

        /// <summary>
        /// Get EndPoint Service Rest Address
        /// </summary>
        /// <param name="_Model"></param>
        public static void GetRestServiceAddress(ref ConfigModel _Model)
        {
            string path = String.Empty;
            // StartDirectory is parsed as a Uri. An absolute path such as "C:\App" is accepted and
            // LocalPath returns it. An empty or relative path throws UriFormatException, which the
            // caller reports as -101.
            var startDir = new DirectoryInfo(new Uri(_Model.StartDirectory).LocalPath);

            if (startDir.Assigned())
            {
                path = startDir.FullName;

            }
            LogHelper.LogWrite("Start Directory : " + path);
            _Model.RestServiceAddress = LicenseHelper.GetLicenseRestServiceAddress(path, true, "http", null);
            LogHelper.LogWrite("Rest Service Address : " + _Model.RestServiceAddress);


        }

        /// <summary>
        /// Get License Values from Registry
        /// </summary>
        /// <param name="_Model"></param>
        public static void GetLicenseValues(ref ConfigModel _Model)
        {
            LogHelper.LogWrite("Lisans Değerleri Okunmaya başlandı.");
            // A zero flag stops the lookup, so the SERIAL and CUSTOMERID values read from
            // appSettings stay in the model.
            if (_Model.CustomerId_Flag == 0)
            {
                LogHelper.LogWrite("Customer Id Flag bilgisi bulunamadı.");
                return;
            }
            if (_Model.Serial_Flag == 0)
            {
                LogHelper.LogWrite("Serial Key Flag bilgisi bulunamadı.");
                return;
            }

            // These static settings are set before the GetStringValue calls below.
            LicenseHelper.IsLicenseServerRestServer = _Model.RestServiceAddress.Assigned();
            LicenseHelper.LicenseRestServerAddress = _Model.RestServiceAddress;

            // .Result blocks until the ping to address + "/ping" returns. An error response sets
            // IsLicenseServerRestServer to false.
            var responseCheck = NSingleton<RestHelper>.Instance().RestServiceCall<string>(_Model.RestServiceAddress + "/ping", HttpMethod.Get, RestHelper.GetHeaderDefaultParameters(), null).Result;
            if (responseCheck.HasError)
            {
                LicenseHelper.IsLicenseServerRestServer = false;
            }

            _Model.CustomerId = LicenseHelper.GetStringValue(_Model.CustomerId_Flag);
            _Model.Serial = LicenseHelper.GetStringValue(_Model.Serial_Flag);
            LogHelper.LogWrite("Customer Id From License : " + _Model.CustomerId);
            LogHelper.LogWrite("Serial From License : " + (string.IsNullOrEmpty(_Model.Serial) ? string.Empty : "****"));
        }

    }
}
