/*
 * Loads a native settings library and exposes a server-settings object taken from it. The base
 * constructor finds the library folder through a registry key, which an INI file next to the
 * assembly can override. It picks the 32- or 64-bit registry view and value name by pointer size.
 * The module handle is kept in a static field shared by all instances. Server's constructor looks
 * up an exported factory in that module, calls it to fill an IServer, and forwards every member to
 * it. If any step fails, those members return null or do nothing.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Teltevex.Web.Client.Registration.Helpers;
using Microsoft.Win32;

namespace Cybele.Thinfinity.Settings.VirtualUI
{

    public class VirtualUISLibrary
    {
        [DllImport("kernel32.dll")]
        private static extern IntPtr LoadLibrary(string dllToLoad);

        [DllImport("kernel32.dll")]
        protected static extern IntPtr GetProcAddress(IntPtr hModule, string procedureName);

        [DllImport("kernel32.dll")]
        private static extern bool FreeLibrary(IntPtr hModule);

        /// <summary>
        /// A load is tried only while this is still zero, so after one success every later instance
        /// reuses the handle. The base constructor runs before Server's, so the handle is already
        /// set when Server reads it.
        /// </summary>
        protected static IntPtr LibHandle = IntPtr.Zero;

        public VirtualUISLibrary()
        {
            if (LibHandle == IntPtr.Zero)
            {
                var targetDir = GetDLLDir();
                LogHelper.LogWrite("TargetDir : " + targetDir);
                if (targetDir != null)
                {
                    // LoadLibrary returns zero on failure. The handle then stays zero, Server
                    // skips the factory call, and the next construction tries the load again.
                    LibHandle = LoadLibrary(targetDir + "\\Thinfinity.VirtualUI.Settings.dll");
                }
            }
        }

        private static string GetDLLDir()
        {
            var iniFilePath = new FileInfo(Assembly.GetExecutingAssembly().Location).DirectoryName + "\\OEM.ini";
            var iniFileHelper = new IniFileHelper(iniFilePath);
            var regKey = iniFileHelper.IniReadValue("PATHS", "Key32");

            if (string.IsNullOrEmpty(regKey))
            {
                regKey = "SOFTWARE\\Teltevex\\TigerWings";
            }
            else
            {
                // The first character of the INI value is dropped; for example "\X" becomes "X".
                // The empty case is handled above, so Substring(1) always has a character to
                // remove.
                regKey = regKey.Substring(1);
            }
            LogHelper.LogWrite("Registration Key : " + regKey);

            RegistryView architecture = RegistryView.Registry32;
            // IntPtr.Size is 8 only in a 64-bit process. Both the registry view and the value name
            // read below therefore follow the process bitness, not the OS.
            if (IntPtr.Size == 8)
            {
                architecture = RegistryView.Registry64;
            }

            using (RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, architecture))
            using (RegistryKey productKey = hklm.OpenSubKey(regKey))
            {
                if (productKey != null)
                {
                    if (IntPtr.Size == 8)
                    {
                        return (string)productKey.GetValue("TargetDir_x64");
                    }
                    return (string)productKey.GetValue("TargetDir_x86");
                }

                // Only a missing product key falls back to the assembly's own folder. If the key
                // exists but lacks the value, null is returned and the constructor skips the load.
                return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            }
        }
    }

    public class Server : VirtualUISLibrary, IServer, IDisposable
    {
        /// <summary>
        /// The native factory receives the IServer by reference and fills it in; StdCall must match
        /// the export's calling convention.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate Int32 funcGetInstance([In, Out] ref IServer vui);

        funcGetInstance GetInstance;

        IServer m_Server = null;

        public Server()
        {
            if (LibHandle != IntPtr.Zero)
            {
                IntPtr pAddressOfFunctionToCall = GetProcAddress(LibHandle, "DllGetInstance");
                GetInstance = (funcGetInstance)Marshal.GetDelegateForFunctionPointer(
                            pAddressOfFunctionToCall,
                            typeof(funcGetInstance));
                // If the factory leaves m_Server null, every member below returns null or does
                // nothing.
                GetInstance(ref m_Server);
            }
        }

        ~Server()
        {
            this.Dispose();
        }

        //Implements IDispose interface
        public void Dispose()
        {
            if (m_Server != null)
            {
                // With no SuppressFinalize call, the finalizer runs Dispose again after an
                // explicit Dispose. Setting the field to null makes that second pass skip the
                // release.
                Marshal.ReleaseComObject(m_Server);
            }
            m_Server = null;
        }

        public IBinding Binding => m_Server != null ? m_Server.Binding : null;
        public ICertificate Certificate => m_Server != null ? m_Server.Certificate : null;
        public IRDSAccounts RDSAccounts => m_Server != null ? m_Server.RDSAccounts : null;
        public IProfiles Profiles => m_Server != null ? m_Server.Profiles : null;
        public ILicense License => m_Server != null ? m_Server.License : null;
        public void Load() => m_Server?.Load();
        public void Save() => m_Server?.Save();
        public void HideSection(ServerSection section) => m_Server?.HideSection(section);
        public void ShowSection(ServerSection section) => m_Server?.ShowSection(section);
    }
}
