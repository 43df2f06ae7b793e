/*
 * Holds the settings that RegistrationHelper copies into the VirtualUI server. ConfigModel carries
 * the shared server, credential, license and single-profile values, and each WingsAppProfile
 * describes one more application profile. When WingsApp has entries, each entry becomes its own
 * profile, and only ScreenResolution, Enabled and IdleTimeout are taken from the ConfigModel.
 */
using Cybele.Thinfinity.Settings.VirtualUI;
using System.Collections.Generic;

namespace Teltevex.Web.Client.Registration.Entity
{
    public class WingsAppProfile
    {
        public string VirtualPath { get; set; }
        public string ProfileName { get; set; }
        public string AppType { get; set; }
        public bool IsDefault { get; set; }
        public string HomePage { get; set; }
        public string FileName { get; set; }
        public string StartDirectory { get; set; }
        public string Argument { get; set; }
        public ProfileKind ProfileType { get; set; }

        /// <summary>
        /// New entries default to an application profile that is not the default profile.
        /// </summary>
        public WingsAppProfile()
        {
            ProfileType = ProfileKind.PROFILE_APP;
            IsDefault = false;
        }
    }

    public class ConfigModel
    {
        public ProfileKind ProfileType;
        public string VirtualPath = string.Empty;
        public string ProfileName = string.Empty;
        public string UserName = string.Empty;
        public string Password = string.Empty;
        public string StartDirectory = string.Empty;
        public string FileName = string.Empty;
        public string HomePage = string.Empty;
        public int Port = 6580;
        public string Icon = string.Empty;
        public string Argument = string.Empty;
        public int IdleTimeout = 100;
        public bool Enabled = true;
        public bool IsDefault = true;
        public ScreenResolution ScreenResolution = ScreenResolution.SCREENRES_FitToBrowser;
        public string Serial = string.Empty;
        public string CustomerId = string.Empty;
        public int Serial_Flag;
        public int CustomerId_Flag;
        public string RestServiceAddress = string.Empty;
        /// <summary>
        /// Null by default; RegistrationHelper.CreateProfile reads its Count, so it must be set,
        /// even if only to an empty list.
        /// </summary>
        public List<WingsAppProfile> WingsApp;
   
    }
}
