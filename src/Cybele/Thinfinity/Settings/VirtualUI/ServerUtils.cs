/*
 * Static helpers that start a program through the shell's "runas" verb and convert images to and
 * from Base64 text. Base64ToIcon copies the decoded image into a new Bitmap. IconToBase64 always
 * writes PNG, so a round trip yields PNG data whatever the source format was.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Drawing;
using Microsoft.Win32;

namespace Cybele.Thinfinity.Settings.VirtualUI
{
    public class ServerUtils
    {
        public static void RunAsAdmin(string fileName, string parameters)
        {
            ProcessStartInfo proc = new ProcessStartInfo();
            // ProcessStartInfo.Verb only takes effect through the shell, so the "runas" verb below
            // needs UseShellExecute set to true.
            proc.UseShellExecute = true;
            proc.WorkingDirectory = Path.GetDirectoryName(fileName);
            proc.FileName = fileName;
            // Null or empty parameters leave Arguments unset, and the program starts with no
            // command line arguments.
            if (parameters != null && parameters.Length > 0)
            {
                proc.Arguments = parameters;
            }

            proc.Verb = "runas";

            // The started process is not kept or awaited; the method returns once the start
            // request is made.
            Process.Start(proc);
        }
        public static Image Base64ToIcon(string data)
        {
            // Convert.FromBase64String throws FormatException on text that is not valid Base64,
            // and nothing here catches it.
            MemoryStream ms = new MemoryStream(Convert.FromBase64String(data));
            // An image read from a stream needs that stream while it lives, so the copy is returned.
            Image result;
            using (Image source = Image.FromStream(ms))
            {
                result = new Bitmap(source);
            }
            ms.Close();
            return result;
        }

        public static string IconToBase64(Image image)
        {
            MemoryStream ms = new MemoryStream();
            image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
            string result = Convert.ToBase64String(ms.ToArray());
            ms.Close();
            return result;
        }
    }
}
