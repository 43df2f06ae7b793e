/*
 * Gives each test its own temporary copy of the built program, taken from the program folder
 * beside the test assembly, and deletes the copy on Dispose. Tests first edit the copy's .config
 * with Set, SetProfile or AddWingsProfile. They then call Run and read Output, Log, ServerSettings
 * or Setting. Every read and edit reloads the .config from disk, so values the program saved show
 * at once.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Teltevex.Web.Client.Registration.Tests
{
    /// <summary>
    /// A copy of the built program's folder with its own .config, run as a user runs it.
    /// </summary>
    public sealed class ProgramRun : IDisposable
    {
        public const string ExeName = "Teltevex.Web.Client.Registration.exe";
        public string Folder { get; }
        public string ConfigPath => Path.Combine(Folder, ExeName + ".config");
        public string Output { get; private set; }
        public string Log => File.ReadAllText(Path.Combine(Folder, "log.txt"));

        /// <summary>
        /// What the settings library stand-in saved beside the program.
        /// </summary>
        public string ServerSettings
        {
            get => File.ReadAllText(Path.Combine(Folder, "VirtualUI.Settings.txt"));
            set => File.WriteAllText(Path.Combine(Folder, "VirtualUI.Settings.txt"), value);
        }

        public ProgramRun()
        {
            // A new GUID for each run keeps tests from sharing a folder.
            Folder = Path.Combine(Path.GetTempPath(), "teltevex-" + Guid.NewGuid().ToString("N"));
            var source = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "program");
            foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                // Cuts the source path and its separator to keep the relative path, so
                // program/sub/a.dll becomes Folder/sub/a.dll. Missing subfolders are created
                // before the copy.
                var target = Path.Combine(Folder, file.Substring(source.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
        }

        public string Setting(string key)
        {
            // Gives null when no add element has the key. A matching element without a value
            // attribute throws.
            return Settings().FirstOrDefault(e => (string)e.Attribute("key") == key)?.Attribute("value").Value;
        }

        public void Set(string key, string value)
        {
            var doc = XDocument.Load(ConfigPath);
            // First throws when the key is not already in the file, so Set only changes existing
            // settings and never adds one.
            doc.Root.Element("appSettings").Elements("add").First(e => (string)e.Attribute("key") == key).SetAttributeValue("value", value);
            doc.Save(ConfigPath);
        }

        /// <summary>
        /// The settings that registering needs.
        /// </summary>
        public void SetProfile(string virtualPath, string name)
        {
            Set("VIRTUAL_PATH", virtualPath);
            Set("NAME", name);
            Set("FILE_NAME", "/opt/app/app.exe");
            // The user name is stored encrypted, the form the encrypt job writes.
            Set("USER_NAME", Helpers.EncryptionHelper.EncryptClear("alice"));
        }

        public void AddWingsProfile(params XAttribute[] attributes)
        {
            var doc = XDocument.Load(ConfigPath);
            doc.Root.Element("WingsProfiles").Add(new XElement("Profile", attributes));
            doc.Save(ConfigPath);
        }

        /// <summary>
        /// The program's exit code as it returned it (Mono passes on only its low byte).
        /// </summary>
        public int Run(params string[] args)
        {
            // Under Mono the exe path becomes the first argument of the mono command; otherwise
            // the exe is started itself.
            var mono = Type.GetType("Mono.Runtime") != null;
            var exe = Path.Combine(Folder, ExeName);
            // Each argument is wrapped in double quotes, so "My App" arrives as one argument.
            var start = new ProcessStartInfo(mono ? "mono" : exe, (mono ? "\"" + exe + "\" " : "") + string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                WorkingDirectory = Folder,
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            // Mono reads these: the copy's own mono.config, and MONO_IOMAP=all, which maps
            // Windows-style path case and separators.
            start.EnvironmentVariables["MONO_CONFIG"] = Path.Combine(Folder, "mono.config");
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var process = Process.Start(start))
            {
                // The output is read to its end before waiting, since waiting first can stall once
                // the redirected pipe fills.
                Output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                // The sbyte cast reads the low byte as signed. A low byte of 150 becomes -106
                // again, so negative codes compare the same on both runtimes.
                return (sbyte)process.ExitCode;
            }
        }

        private System.Collections.Generic.IEnumerable<XElement> Settings()
        {
            return XDocument.Load(ConfigPath).Root.Element("appSettings").Elements("add");
        }

        public void Dispose()
        {
            // An IOException is ignored, so a locked file leaves the folder behind instead of
            // failing the test.
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
