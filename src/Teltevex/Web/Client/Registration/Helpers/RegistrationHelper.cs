/*
 * Writes application profiles, RDS accounts, section visibility and license activation into a
 * VirtualUI Server settings object that all methods share. Profiles are matched by VirtualPath, so
 * running the same configuration again updates existing profiles instead of adding duplicates.
 * CreateProfile(ConfigModel) is the entry point for profiles. It sets the port, then creates
 * either one profile per WingsApp entry through the three-argument overload or one profile from
 * the model's own fields, and saves once at the end. Most other methods save right after their
 * change, while DeactivateLicense only calls the license.
 */
using Cybele.Thinfinity.Settings.VirtualUI;
using Teltevex.Web.Client.Registration.Entity;
using System;
using System.Drawing;

namespace Teltevex.Web.Client.Registration.Helpers
{
    public static class RegistrationHelper
    {
        /// <summary>
        /// One settings object serves the whole process. Every method reads and changes it, and
        /// changes persist only when Save runs.
        /// </summary>
        private static Server m_VirtualUIConfig = new Server();

        /// <summary>
        /// A user name containing a backslash is first checked against the domain. If that fails,
        /// or there is no backslash, the local machine's accounts are tried. Any exception, such as
        /// an unreachable domain, gives false.
        /// </summary>
        private static bool ValidateUserAccount(string username, string password)
        {
            bool result = false;
            try
            {
                if (username.IndexOf(@"\") >= 0)
                {
                    using (var principalContext = new System.DirectoryServices.AccountManagement.PrincipalContext(System.DirectoryServices.AccountManagement.ContextType.Domain))
                    {
                        result = principalContext.ValidateCredentials(username, password);
                    }
                }
                if (!result)
                {
                    using (var target = new System.DirectoryServices.AccountManagement.PrincipalContext(System.DirectoryServices.AccountManagement.ContextType.Machine))
                    {
                        result = target.ValidateCredentials(username, password);
                    }
                }
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }

        public static void CreateRDS(ConfigModel _Model)
        {
            try
            {
                LogHelper.LogWrite("RDS Oluşturuluyor : UserName:" + _Model.UserName);
                IRDS rds = null;
                // An account is reused only when both user name and password match exactly. A
                // same-named account with a different password leads to a new account being added.
                IRDSAccounts accounts = m_VirtualUIConfig.RDSAccounts;
                for (int i = 0; i < accounts.Count && rds == null; i++)
                {
                    if (accounts[i] != null &&
                        accounts[i].UserName.Equals(_Model.UserName) &&
                        accounts[i].Password.Equals(_Model.Password)
                    )
                    {
                        rds = accounts[i];
                        break;
                    }
                }
                if (rds == null)
                {
                    // Save runs only when an account was added. Any exception is logged and not
                    // rethrown.
                    rds = m_VirtualUIConfig.RDSAccounts.Add(_Model.UserName, _Model.Password, true);
                    m_VirtualUIConfig.Save();
                }
                LogHelper.LogWrite("RDS Oluşturuldu");
            }
            catch (Exception ex)
            {
                LogHelper.LogWrite("RDS Oluşturulamadı : " + ex.Message);
            }
        }

        /// <summary>
        /// Finds the profile whose VirtualPath equals WingsApp.VirtualPath (case-sensitive) or adds
        /// a new one, then overwrites its fields. Application fields come from WingsApp;
        /// ScreenResolution, Enabled and IdleTimeout come from the model. User name and password
        /// are not set here. It does not save, so the caller must call Save.
        /// </summary>
        public static void CreateProfile(ConfigModel _Model, IProfiles profiles, WingsAppProfile WingsApp)
        {
            IProfile profile = null;
            int counter = 0;
            while (counter < profiles.Count && profile == null)
            {
                // Profiles with a null VirtualPath are skipped instead of throwing.
                if (profiles[counter].VirtualPath != null &&
                    profiles[counter].VirtualPath.Equals(WingsApp.VirtualPath)
                )
                {
                    profile = profiles[counter];
                }
                else
                {
                    counter++;
                }
            }
            if (profile == null)
            {
                profile = m_VirtualUIConfig.Profiles.Add();
            }
            profile.VirtualPath = WingsApp.VirtualPath;
            profile.HomePage = WingsApp.HomePage;
            profile.Name = WingsApp.ProfileName;
            profile.Arguments = WingsApp.Argument;
            profile.FileName = WingsApp.FileName;
            profile.IsDefault = WingsApp.IsDefault;
            profile.StartDir = WingsApp.StartDirectory;
            profile.ProfileKind = WingsApp.ProfileType;
            profile.ScreenResolution = _Model.ScreenResolution;
            profile.Enabled = _Model.Enabled;
            profile.IdleTimeout = _Model.IdleTimeout;

            // The icon comes from the executable itself; if extraction fails, the icon data
            // becomes an empty string.
            profile.IconData = ExtractIconFromFilePath(WingsApp.FileName);
            LogHelper.LogWrite("Profile AddOrUpdate: " + profile.Name);
        }

        /// <summary>
        /// Returns the file's associated icon as a base64 string. It returns an empty string when
        /// the file has no icon or extraction throws, for example for a missing file.
        /// </summary>
        public static string ExtractIconFromFilePath(string executablePath)
        {
            System.Drawing.Icon icon = null;
            string base64Image = "";
            try
            {
                icon = Icon.ExtractAssociatedIcon(executablePath);

                if (icon != null)
                {
                    // Both the icon and its bitmap are disposed once the base64 string is built.
                    using (icon)
                    using (Bitmap bitmap = icon.ToBitmap())
                    {
                        base64Image = ServerUtils.IconToBase64(bitmap);
                    }
                }
            }
            catch (Exception)
            {
                return base64Image;
            }
            return base64Image;
        }

        public static void CreateProfile(ConfigModel _Model)
        {
            IProfile profile = null;
            IProfiles profiles = m_VirtualUIConfig.Profiles;
            int counter = 0;
            // The port is set on every call, whichever branch runs below.
            m_VirtualUIConfig.Binding.Port = _Model.Port;
            // WingsApp must not be null here. An empty list selects the single-profile branch,
            // which uses the model's own fields, including user name, password and icon file.
            if (_Model.WingsApp.Count > 0)
            {
                foreach (var wings in _Model.WingsApp)
                {
                    CreateProfile(_Model, profiles, wings);
                }
            }
            else
            {
                while (counter < profiles.Count && profile == null)
                {
                    if (profiles[counter].VirtualPath != null &&
                        profiles[counter].VirtualPath.Equals(_Model.VirtualPath)
                    )
                    {
                        profile = profiles[counter];
                    }
                    else
                    {
                        counter++;
                    }
                }
                if (profile == null)
                {
                    profile = m_VirtualUIConfig.Profiles.Add();
                }
                profile.VirtualPath = _Model.VirtualPath;
                profile.UserName = _Model.UserName;
                profile.Password = _Model.Password;
                profile.HomePage = _Model.HomePage;
                profile.Name = _Model.ProfileName;
                profile.Arguments = _Model.Argument;
                profile.FileName = _Model.FileName;
                profile.IsDefault = _Model.IsDefault;
                profile.StartDir = _Model.StartDirectory;
                profile.ProfileKind = _Model.ProfileType;
                profile.ScreenResolution = _Model.ScreenResolution;
                profile.Enabled = _Model.Enabled;
                profile.IdleTimeout = _Model.IdleTimeout;
                // Without an Icon path, the profile keeps any icon data it already had. A path
                // that cannot be loaded throws out of this method before Save.
                if (!string.IsNullOrEmpty(_Model.Icon))
                {
                    profile.IconData = GetBase64ImageFromFile(_Model.Icon);
                }

                LogHelper.LogWrite("Icon Adresi : " + _Model.Icon);
                LogHelper.LogWrite("Icon : " + profile.IconData);
            }

            LogHelper.LogWrite("profile  saved");

            // One Save persists the port and every profile changed above.
            m_VirtualUIConfig.Save();
        }

        /// <summary>
        /// Loads any image file and converts it with IconToBase64. The image is disposed
        /// afterwards, and a missing or unreadable file throws to the caller.
        /// </summary>
        public static string GetBase64ImageFromFile(string file)
        {
            using (Image image = Image.FromFile(file))
            {
                return ServerUtils.IconToBase64(image);
            }
        }
        public static void HideAppTab(ServerSection section)
        {
            m_VirtualUIConfig.HideSection(section);
            m_VirtualUIConfig.Save();
        }
        public static bool ActivateLicense(string customerId, string serial)
        {
            int code = 0;
            string message = string.Empty;

            // The license fields are set on the settings object before Activate is called with the
            // same values.
            m_VirtualUIConfig.License.IsTrial = false;
            m_VirtualUIConfig.License.CustomerID = customerId;
            m_VirtualUIConfig.License.SerialStr = serial;

            // On failure, the returned code and message are written to the error log; the result
            // is returned either way.
            bool isValidLicense = m_VirtualUIConfig.License.Activate(customerId, serial, out code, out message);

            if (!isValidLicense)
            {
                LogHelper.ErrorWrite(String.Format("Lisans Aktivasyonu başarısız : {0} {1}", code.ToString(), message));
                return isValidLicense;
            }
            
            LogHelper.LogWrite("Lisans Aktive edildi.");
            return isValidLicense;
        }

        public static void DeactivateLicense()
        {
            m_VirtualUIConfig.License.Deactivate();
        }

        public static void ShowAppTab(ServerSection section)
        {
            m_VirtualUIConfig.ShowSection(section);
            m_VirtualUIConfig.Save();
        }
        public static int GetProfileCount()
        {
            if (m_VirtualUIConfig.Profiles == null)
            {
                return 0;
            }
            return m_VirtualUIConfig.Profiles.Count;
        }

        /// <summary>
        /// Deletes the first profile until none are left, saves, and returns the count, which is 0
        /// once every deletion has taken effect.
        /// </summary>
        public static int DeleteProfiles()
        {
            while (m_VirtualUIConfig.Profiles.Count != 0)
            {
                m_VirtualUIConfig.Profiles.Delete(m_VirtualUIConfig.Profiles[0]);
            }
            m_VirtualUIConfig.Save();
            return GetProfileCount();
        }

    }
}
