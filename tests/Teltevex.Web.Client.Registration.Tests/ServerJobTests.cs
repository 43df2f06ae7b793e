using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Teltevex.Web.Client.Registration.Helpers;
using Xunit;

namespace Teltevex.Web.Client.Registration.Tests
{
    /// <summary>
    /// The jobs that drive the web server's settings, through the settings library stand-in.
    /// </summary>
    public class ServerJobTests
    {
        internal static int Count(string text, string line)
        {
            // The line is escaped and anchored on each line, so "Port=6590" never matches
            // "Port=65901", and "[Profile]" is read literally rather than as a character class.
            return Regex.Matches(text, "^" + Regex.Escape(line) + "$", RegexOptions.Multiline).Count;
        }

        [Fact]
        public void Deactivate_deactivates_the_licence()
        {
            using (var run = new ProgramRun())
            {
                run.ServerSettings = "License.Active=1\n";
                // OEM.ini gives the registry key path, and the log shows that path without its
                // leading backslash.
                File.WriteAllText(Path.Combine(run.Folder, "OEM.ini"), "[PATHS]\nKey32=\\SOFTWARE\\Vendor\\Web\n");

                Assert.Equal(0, run.Run("deactivate"));
                Assert.Contains("Registration Key : SOFTWARE\\Vendor\\Web", run.Log);
                Assert.Contains("Deactivate İşlemi Bitti.", run.Log);
                Assert.Equal(1, Count(run.ServerSettings, "License.Active=0"));
            }
        }

        [Fact]
        public void Activate_is_refused_by_the_licence_server_and_registers_nothing()
        {
            using (var run = new ProgramRun())
            {
                run.SetProfile("/app", "My App");
                run.Set("CUSTOMERID", "C-1");
                run.Set("SERIAL", EncryptionHelper.EncryptClear("S-1"));

                // A refused activation ends with -106, and no [Profile] section is saved
                // afterwards.
                Assert.Equal(-106, run.Run("activate"));
                Assert.Contains("Lisans Aktivasyonu başarısız", run.Log);
                Assert.Contains("customerId : C-1", run.Log);
                Assert.Equal(0, Count(run.ServerSettings, "[Profile]"));
            }
        }

        [Fact]
        public void Registering_saves_the_profile_port_and_icon()
        {
            using (var run = new ProgramRun())
            {
                var icon = Path.Combine(run.Folder, "icon.png");
                // A 4x3 image with one red pixel shows whether the icon comes back exactly.
                using (var bitmap = new Bitmap(4, 3))
                {
                    bitmap.SetPixel(1, 2, Color.Red);
                    bitmap.Save(icon, ImageFormat.Png);
                }
                run.SetProfile("/app", "My App");
                run.Set("PASSWORD", EncryptionHelper.EncryptClear("secret"));
                run.Set("PORT", "6590");
                run.Set("ICON", icon);

                // With no arguments the program registers. Since no customer is set, the log
                // reports a trial install.
                Assert.Equal(0, run.Run());
                Assert.Contains("Deneme Sürümü olarak kurulum gerçekleştirildi.", run.Log);
                var settings = run.ServerSettings;
                // StartDir and HomePage come from the folder of FILE_NAME: /opt/app/app.exe gives
                // /opt/app and /opt/app/web/index.html. The password is saved decrypted.
                // IsDefault, Enabled, IdleTimeout 100 and ScreenResolution 1 come without any
                // setting.
                foreach (var line in new[] { "Port=6590", "VirtualPath=/app", "Name=My App", "FileName=/opt/app/app.exe", "StartDir=/opt/app",
                    "HomePage=/opt/app/web/index.html", "UserName=alice", "Password=secret", "IsDefault=1", "Enabled=1", "IdleTimeout=100", "ScreenResolution=1" })
                {
                    Assert.Equal(1, Count(settings, line));
                }
                // IconData holds the PNG file as Base64. Decoding it must give back the same size
                // and the same red pixel.
                var iconData = Regex.Match(settings, "^IconData=(.*)$", RegexOptions.Multiline).Groups[1].Value;
                using (var image = new Bitmap(new MemoryStream(Convert.FromBase64String(iconData))))
                {
                    Assert.Equal(new Size(4, 3), image.Size);
                    Assert.Equal(Color.Red.ToArgb(), image.GetPixel(1, 2).ToArgb());
                }
            }
        }
    }

    public class RegistrationRuleTests
    {
        private static int Profiles(ProgramRun run)
        {
            return ServerJobTests.Count(run.ServerSettings, "[Profile]");
        }

        [Fact]
        public void Second_registration_updates_the_profile_with_the_same_virtual_path()
        {
            using (var run = new ProgramRun())
            {
                run.SetProfile("/app", "First");
                Assert.Equal(0, run.Run());
                run.Set("NAME", "Second");
                // The second run finds the profile by its virtual path /app and renames it instead
                // of adding another.
                Assert.Equal(0, run.Run());

                Assert.Equal(1, Profiles(run));
                // The newlines on both sides make this match only a whole Name line.
                Assert.Contains("\nName=Second\n", run.ServerSettings);
            }
        }

        [Fact]
        public void Each_WingsProfiles_entry_gives_a_profile()
        {
            using (var run = new ProgramRun())
            {
                run.SetProfile("/app", "My App");
                run.AddWingsProfile(new XAttribute("ProfileName", "One"), new XAttribute("VirtualPath", "/one"), new XAttribute("FileName", "/opt/one/one.exe"));
                // An entry without FileName is still registered. Fields the entry leaves out are
                // saved empty, as HomePage and Arguments show.
                run.AddWingsProfile(new XAttribute("ProfileName", "Two"), new XAttribute("VirtualPath", "/two"));

                Assert.Equal(0, run.Run());
                var settings = run.ServerSettings;
                Assert.Equal(2, Profiles(run));
                Assert.Contains("VirtualPath=/one\nHomePage=\nName=One\nArguments=\nFileName=/opt/one/one.exe\n", settings);
                Assert.Contains("VirtualPath=/two\nHomePage=\nName=Two\n", settings);
                // Once WingsProfiles has entries, the profile from VIRTUAL_PATH is not registered.
                Assert.DoesNotContain("VirtualPath=/app", settings);
            }
        }

        [Fact]
        public void Tab_setting_false_hides_its_tab_and_true_or_no_value_shows_it()
        {
            using (var run = new ProgramRun())
            {
                // General and Applications start hidden, so showing them must change the saved
                // value.
                run.ServerSettings = "Hide.General=1\nHide.Applications=1\n";
                run.SetProfile("/app", "My App");
                run.Set("SHOW_RDS_TAB", "false");
                run.Set("SHOW_APP_TAB", "true");

                Assert.Equal(0, run.Run());
                var settings = run.ServerSettings;
                // RDS is false, so it is hidden. Applications is true, and General and Licenses
                // have no value, so all three are shown.
                Assert.Contains("Hide.General=0\nHide.RDS=1\nHide.Applications=0\nHide.Licenses=0\n", settings);
            }
        }

        [Theory]
        [InlineData("VIRTUAL_PATH", -107)]
        [InlineData("NAME", -108)]
        [InlineData("FILE_NAME", -109)]
        [InlineData("USER_NAME", -110)]
        public void Missing_setting_ends_with_its_code(string key, int code)
        {
            using (var run = new ProgramRun())
            {
                run.SetProfile("/app", "My App");
                // Blanking one required setting ends the run with that setting's code, from -107
                // for VIRTUAL_PATH to -110 for USER_NAME.
                run.Set(key, "");

                Assert.Equal(code, run.Run());
            }
        }
    }
}
