// Stand-in: the VirtualUI server-settings SDK's COM types, declared from this program's callers
// only (VirtualUISLibrary.cs, RegistrationHelper.cs, Program.cs, ConfigModel.cs,
// WingsProfilesSection.cs). The native side is stubs/VirtualUISettings.c; its vtables follow the
// member order here (IUnknown first, then each member, a property's get_ before its set_).
using System.Runtime.InteropServices;

namespace Cybele.Thinfinity.Settings.VirtualUI
{
    public enum ProfileKind { PROFILE_APP = 0 }

    public enum ScreenResolution { SCREENRES_FitToBrowser = 1 }

    public enum ServerSection { SRVSEC_GENERAL, SRVSEC_RDS, SRVSEC_APPLICATIONS, SRVSEC_LICENSES }

    [ComImport, Guid("5A1E0001-7E17-4E0A-9C00-000000000001"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IServer
    {
        IBinding Binding { get; }
        ICertificate Certificate { get; }
        IRDSAccounts RDSAccounts { get; }
        IProfiles Profiles { get; }
        ILicense License { get; }
        void Load();
        void Save();
        void HideSection(ServerSection section);
        void ShowSection(ServerSection section);
    }

    [ComImport, Guid("5A1E0001-7E17-4E0A-9C00-000000000002"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IBinding
    {
        int Port { get; set; }
    }

    [ComImport, Guid("5A1E0001-7E17-4E0A-9C00-000000000003"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ICertificate
    {
    }

    [ComImport, Guid("5A1E0001-7E17-4E0A-9C00-000000000004"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IRDSAccounts
    {
        int Count { get; }
        IRDS this[int index] { get; }
        IRDS Add(string userName, string password, bool enabled);
    }

    [ComImport, Guid("5A1E0001-7E17-4E0A-9C00-000000000005"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IRDS
    {
        string UserName { get; }
        string Password { get; }
    }

    [ComImport, Guid("5A1E0001-7E17-4E0A-9C00-000000000006"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IProfiles
    {
        int Count { get; }
        IProfile this[int index] { get; }
        IProfile Add();
        void Delete(IProfile profile);
    }

    [ComImport, Guid("5A1E0001-7E17-4E0A-9C00-000000000007"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IProfile
    {
        string VirtualPath { get; set; }
        string HomePage { get; set; }
        string Name { get; set; }
        string Arguments { get; set; }
        string FileName { get; set; }
        string StartDir { get; set; }
        string IconData { get; set; }
        string UserName { get; set; }
        string Password { get; set; }
        bool IsDefault { get; set; }
        bool Enabled { get; set; }
        int IdleTimeout { get; set; }
        ProfileKind ProfileKind { get; set; }
        ScreenResolution ScreenResolution { get; set; }
    }

    [ComImport, Guid("5A1E0001-7E17-4E0A-9C00-000000000008"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ILicense
    {
        bool IsTrial { get; set; }
        string CustomerID { get; set; }
        string SerialStr { get; set; }
        bool Activate(string customerId, string serial, out int code, out string message);
        void Deactivate();
    }
}
