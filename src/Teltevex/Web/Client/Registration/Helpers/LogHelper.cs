/*
 * Appends timestamped messages to log.txt and error.txt in the folder of the executing assembly.
 * Init must run first: it fixes the folder once and deletes both files, so each run starts with
 * empty logs. Until Init runs, paths are built from an empty folder. ErrorWrite writes the message
 * to both files, and every write swallows its own exceptions, so logging never throws to the
 * caller.
 */
using System;
using System.IO;
using System.Reflection;

namespace Teltevex.Web.Client.Registration.Helpers
{
    public static class LogHelper
    {
        private static string _folder = string.Empty;

        public static void Init()
        {
            // The folder is set only on the first call; later calls only clear the files.
            if (_folder == string.Empty)
            {
                _folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            }
            if (File.Exists(_folder + "\\log.txt"))
            {
                File.Delete(_folder + "\\log.txt");
            }
            if (File.Exists(_folder + "\\error.txt"))
            {
                File.Delete(_folder + "\\error.txt");
            }
        }

        public static void LogWrite(string logMessage)
        {
            try
            {
                using (StreamWriter w = File.AppendText(_folder + "\\log.txt"))
                {
                    Log(logMessage, w);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The message goes to log.txt first, then as a single line to error.txt.
        /// </summary>
        public static void ErrorWrite(string errorMessage)
        {
            LogWrite(errorMessage);
            try
            {
                using (StreamWriter w = File.AppendText(_folder + "\\error.txt"))
                {
                    Error(errorMessage, w);
                }
            }
            catch (Exception)
            {
            }
        }

        private static void Log(string logMessage, TextWriter txtWriter)
        {
            try
            {
                // Each log entry is a block: a blank line, the Log Entry header with time and
                // date, the indented message and a dashed separator line.
                txtWriter.Write("\r\nLog Entry : ");
                txtWriter.WriteLine("{0} {1}", DateTime.Now.ToLongTimeString(),
                DateTime.Now.ToLongDateString());
                txtWriter.WriteLine("  ");
                txtWriter.WriteLine("  {0}", logMessage);
                txtWriter.WriteLine("-------------------------------");
            }
            catch (Exception)
            {
            }
        }

        private static void Error(string errorMessage, TextWriter txtWriter)
        {
            try
            {
                txtWriter.WriteLine("{0}  {1}  -> {2}", DateTime.Now.ToLongTimeString(),
                DateTime.Now.ToLongDateString(), errorMessage);
            }
            catch (Exception)
            {
            }
        }
    }
}
