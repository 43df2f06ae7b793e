/*
 * Wires the process-wide System.Diagnostics.Trace listeners to console, event log and timestamped
 * file outputs, and filters messages by level before writing. Configure clears Trace.Listeners and
 * rebuilds them from the static TraceSettings object when one is set, or otherwise from ntrace.*
 * application settings. Each logging call builds a message pack and checks the matching Is*Enabled
 * property against the configured level and the optional TraceCondition provider. It then hands
 * the pack to Add, which first swaps out any file listener that asks to be recreated and prunes
 * old log files. Because Trace is static, the listeners and AutoFlush are shared by all code in
 * the process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using ZENMETRA.Common.Types.Patterns;
using ZENMETRA.Common.Types.Settings;
using ZENMETRA.Common.Types.Trace;
using ZENMETRA.Common.Utils.Extensions;
using ZENMETRA.Common.Utils.Settings;

namespace ZENMETRA.Common.Utils.Diagnostics.Tracing
{
    #region Base Classes
    /// <summary>
    /// Generic so a derived singleton can pick its own message-pack type; TInstanceType is the
    /// derived class itself. Static fields such as TraceCondition, RootPath and TraceSettings exist
    /// once per closed generic type, while level and file settings live on the instance.
    /// </summary>
    internal abstract class NTraceBase<TMsgPack, TInstanceType> : NSingleton<TInstanceType>, IDisposable where TMsgPack : NTraceMsgPack, new()
                                                                                                where TInstanceType : NTraceBase<TMsgPack, TInstanceType>, new()
    {
        #region Trace Condition
        /// <summary>
        /// Shared across threads and only read or written through the lock below.
        /// </summary>
        private static INTraceConditionProvider fTraceCondition = null;
        /// <summary>
        /// Recursion is allowed so a thread already holding the lock can enter it again without a
        /// LockRecursionException.
        /// </summary>
        private static ReaderWriterLockSlim traceConditionLocker = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

        private static void setTraceCondition(INTraceConditionProvider value)
        {
            try
            {
                traceConditionLocker.EnterWriteLock();
                fTraceCondition = value;
            }
            finally
            {
                // The write lock is released only if it was really taken, so a failed
                // EnterWriteLock does not raise a second exception from ExitWriteLock.
                if (traceConditionLocker.IsWriteLockHeld)
                    traceConditionLocker.ExitWriteLock();
            }
        }

        private static INTraceConditionProvider getTraceCondition()
        {
            try
            {
                // Many readers may hold this at once; they wait only while a setter holds the
                // write lock.
                traceConditionLocker.EnterReadLock();
                return fTraceCondition;
            }
            finally { traceConditionLocker.ExitReadLock(); }
        }
        #endregion

        /// <summary>
        /// Dinamic trace level'ları istiyorsak, o zaman bu property'e IConditionProvider set ederiz.
        /// </summary>
		public static INTraceConditionProvider TraceCondition
        {
			get { return getTraceCondition(); }
			set { setTraceCondition(value); }
		}

        /// <summary>
        /// Configure() çağrılana kadar geçerli olan seviye.
        /// Default: FATAL
        /// </summary>
        private NTraceLevel tLevel = NTraceLevel.Fatal;

        /// <summary>
        /// Log dosyası yolunun kökü.
        /// Set edilmemişse Configure() "AppDomain.CurrentDomain.BaseDirectory" kullanır.
        /// </summary>
        public static string RootPath = string.Empty;

        /// <summary>
        /// When set before Configure, these settings replace the ntrace.* application settings
        /// entirely.
        /// </summary>
        public static NTraceSettings TraceSettings = null;

        /// <summary>
        /// Set only by Configure. Logging methods never check it, so calls made before Configure
        /// are filtered by the default Fatal level and go to whatever listeners Trace already has.
        /// </summary>
        private bool isConfigured;

        private int MaxFileSize;
        /// <summary>
        /// How many of the newest log files DeleteOldFiles keeps.
        /// </summary>
        private int MaxFileCount;

        /// <summary>
        /// Base path only: real files get a timestamp and process id inserted before its extension,
        /// see GetNewTraceFileWriter.
        /// </summary>
        string FileLogPath = "";

        public NTraceBase() { }

        /// <summary>
        /// Runs on every Add. It locks the shared listener collection so that it is not changed
        /// while another writer is working on it.
        /// </summary>
        private void RefreshListeners()
        {
            lock (Trace.Listeners)
            {
                // ToList takes a snapshot first, because removing from Trace.Listeners while the
                // query still enumerates it would break the enumeration.
                var existingFileListeners = Trace.Listeners.OfType<NTraceFileWriter<TMsgPack>>().Where(l => l.RequiresRecreate()).ToList();
                existingFileListeners.ForEach(lst =>
                      {
                          // log dosyası yeniden yarat
                          lst.Close();
                          Trace.Listeners.Remove(lst);
                          // The replacement gets a fresh timestamped file name, so the full file
                          // is left as it is; the oldest files beyond MaxFileCount are then
                          // pruned.
                          Trace.Listeners.Add(GetNewTraceFileWriter());
                          DeleteOldFiles();
                      });
            }
        }

        /// <summary>
        /// Keeps the newest MaxFileCount files that share the log's base name and extension. Names
        /// carry yyyyMMdd_HHmmss right after the base name, so a descending name sort puts the
        /// newest first. Example: MaxFileCount 10 with 13 matching files deletes indices 10 to 12,
        /// the three oldest.
        /// </summary>
        private void DeleteOldFiles()
        {
            string dirPath = Path.GetDirectoryName(FileLogPath);
            string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(FileLogPath);
            string ext = Path.GetExtension(FileLogPath);

            if (Directory.Exists(dirPath))
            {
                // The pattern also matches any other file whose name starts with the base name and
                // ends with the same extension.
                var logFiles = Directory.GetFiles(dirPath, fileNameWithoutExtension + "*" + ext, SearchOption.TopDirectoryOnly);

                // Bu lineda delete edilen dosyalar haricindekileri gönderene kadar one by one delete ediyoruz.
                var deletedFiles = logFiles.Where(f => f.EndsWith(ext))
                                            .OrderByDescending(f => f, StringComparer.InvariantCultureIgnoreCase)
                                            .ToArray();

                // When there are MaxFileCount files or fewer, the loop body never runs.
                for (int i = MaxFileCount; i < deletedFiles.Length; i++)
                {
                    try
                    {
                        // A file that cannot be deleted, for instance one still held open, is
                        // skipped silently and tried again on the next prune.
                        File.Delete(deletedFiles[i]);
                    }
                    catch (Exception) { }
                }
            }
        }

        /// <summary>
        /// Turns base path dir/name.ext into dir/name_yyyyMMdd_HHmmss_pid.ext, using local time, so
        /// each process and each rotation writes its own file.
        /// </summary>
        private NTraceFileWriter<TMsgPack> GetNewTraceFileWriter()
        {
            string ext = Path.GetExtension(FileLogPath);
            string dirPath = Path.GetDirectoryName(FileLogPath);
            string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(FileLogPath);

            try
            {
                // Creation errors are swallowed here; the check below turns a directory that is
                // still missing into one clear exception.
                if (!Directory.Exists(dirPath))
                    Directory.CreateDirectory(dirPath);
            }
            catch { }

            // Skipped when the path has no directory part.
            if (dirPath.Assigned() && !Directory.Exists(dirPath))
                throw new Exception(String.Format("Directory '{0}' not found for file based log", dirPath));
                        
            return new NTraceFileWriter<TMsgPack>(Path.Combine(dirPath, fileNameWithoutExtension + "_"
                                                                                               + DateTime.Now.ToString("yyyyMMdd_HHmmss")
                                                                                               + "_" + Process.GetCurrentProcess().Id)
                                                                                               + ext);
        }

        /// <summary>
        /// Defaults when a key is missing: level Error, AutoFlush off, console off, event log on,
        /// file log off, max size 10 and max count 10.
        /// </summary>
        private void ConfigureFromAppSettings()
        {
            #region Level
            try
            {
                // The level may be stored as a number. If reading it as int throws, the value is
                // parsed as an NTraceLevel name instead; an unknown name then lets Enum.Parse's
                // exception escape Configure.
                tLevel = (NTraceLevel)NAppSettings.ReadSetting<int>("ntrace.level", (int)NTraceLevel.Error);
            }
            catch (Exception)
            {
                tLevel = (NTraceLevel)Enum.Parse(typeof(NTraceLevel), NAppSettings.ReadSetting<string>("ntrace.level", NTraceLevel.Error.ToString()));
            }
            #endregion

            #region AutoFlush
            // AutoFlush is global to Trace and makes every listener flush after each write.
            Trace.AutoFlush = NAppSettings.ReadSetting<bool>("ntrace.autoflush", false);
            #endregion

            #region Console LOG

            if (NAppSettings.ReadSetting<bool>("ntrace.enableconsolelog", false))
                Trace.Listeners.Add(new NTraceConsoleWriter<TMsgPack>());

            #endregion

            #region EventLog

            if (NAppSettings.ReadSetting<bool>("ntrace.enableeventlog", true))
            {
                // Falls back to a fixed source name when there is no entry assembly.
                string defaultSourceName = Assembly.GetEntryAssembly().NotAssigned() ? "Default Source Name" : Assembly.GetEntryAssembly().GetName().Name;
                string srcName = NAppSettings.ReadSetting<string>("ntrace.eventlogsourcename", defaultSourceName);
                string appName = NAppSettings.ReadSetting<string>("ntrace.eventlogappname", "Fabrikam Suite");

                Trace.Listeners.Add(new NTraceEventLogWriter<TMsgPack>(appName, Environment.MachineName, srcName));
            }

            #endregion

            #region File LOG

            if (NAppSettings.ReadSetting<bool>("ntrace.enablefilelog", false))
            {
                // A relative logfilepath is resolved under RootPath, while an absolute one wins
                // because Path.Combine then drops RootPath.
                FileLogPath = Path.Combine(RootPath, NAppSettings.ReadSetting<string>("ntrace.logfilepath", String.Empty));
                MaxFileSize = NAppSettings.ReadSetting<int>("ntrace.filemaxsize", 10);
                MaxFileCount = NAppSettings.ReadSetting<int>("ntrace.filemaxcount", 10);

                Trace.Listeners.Add(GetNewTraceFileWriter());

                // Pruning right after the new writer opens its file in Append mode means the new
                // file already exists, sorts first and counts toward MaxFileCount.
                DeleteOldFiles();
            }

            #endregion
        }

        /// <summary>
        /// Adds the same kinds of listeners as ConfigureFromAppSettings, but every value comes from
        /// TraceSettings with no defaults of its own, and the event log listener is added last.
        /// </summary>
        private void ConfigureFromTraceSettings()
        {
            tLevel = TraceSettings.TraceLevel;
            Trace.AutoFlush = TraceSettings.AutoFlush;

            if (TraceSettings.EnableConsoleLog)
                Trace.Listeners.Add(new NTraceConsoleWriter<TMsgPack>());

            if (TraceSettings.EnableFileLog)
            {
                FileLogPath = Path.Combine(RootPath, TraceSettings.FileLogPath);
                MaxFileSize = TraceSettings.FileMaxSize;
                MaxFileCount = TraceSettings.FileMaxCount;

                Trace.Listeners.Add(GetNewTraceFileWriter());

                DeleteOldFiles();
            }

            if (TraceSettings.EnableEventLog)
                Trace.Listeners.Add(new NTraceEventLogWriter<TMsgPack>(TraceSettings.EventLogApplicationName, Environment.MachineName, TraceSettings.EventLogSourceName));
        }

        /// <summary>
        /// Shared sink for all levels; callers have already passed the level check. Unindent sits
        /// in finally so the trace indentation stays balanced when a listener throws.
        /// </summary>
        protected void Add(TMsgPack msgPack, bool doIndent = true)
        {
            try
            {
                RefreshListeners();
                if (doIndent)
                    Trace.Indent();
                Trace.WriteLine(msgPack);
            }
            finally
            {
                if (doIndent)
                    Trace.Unindent();
            }
        }

        /// <summary>
        /// The message stays lazy, so its text is only built if a listener formats the pack.
        /// </summary>
        private TMsgPack BuildMessagePack(NTraceLevel level, Lazy<string> message, Exception error, params object[] otherProps)
        {
            TMsgPack retMsgPack = new TMsgPack();

            retMsgPack.Level = level;
            retMsgPack.Message = message;
            retMsgPack.Ex = error;

            return retMsgPack;
        }

        #region IDisposable Implementaion
        /// <summary>
        /// Flushes and closes Trace itself, so every listener is closed, not only those this class
        /// added.
        /// </summary>
        public void Dispose()
        {
            Trace.Flush();
            Trace.Close();
        }
        #endregion

        /// <summary>
        /// Uses the provider's level only when a provider is set, its result is present with Result
        /// true, and it carries a level; otherwise it falls back to tLevel. The provider is
        /// evaluated again on each call.
        /// </summary>
        private NTraceLevel GetConditionalTraceLevel()
        {
            if (NTraceBase<TMsgPack, TInstanceType>.TraceCondition.NotAssigned())
                return tLevel;

            NTraceConditionResult condResult = NTraceBase<TMsgPack, TInstanceType>.TraceCondition.ConditionEvaluation();
            if (condResult.Assigned() && condResult.Result && condResult.TraceLevel.Assigned())
                return condResult.TraceLevel.Value;
            else
                return tLevel;
        }

        /// <summary>
        /// With the default forceReconfigure of true every call rebuilds the listeners; pass false
        /// to make repeat calls no-ops after the first.
        /// </summary>
        public void Configure(bool forceReconfigure = true)
        {
            if (isConfigured && !forceReconfigure)
                return;

            if (RootPath.NotAssigned())
                RootPath = AppDomain.CurrentDomain.BaseDirectory;

            // Existing listeners are flushed and closed before the collection is cleared, so
            // pending output is written and file handles are released. Clear removes every
            // listener, including Trace's default one and any added elsewhere.
            Trace.Flush();
            Trace.Close();
            Trace.Listeners.Clear();

            // TraceSettings, when set, takes precedence over the application settings.
            if (TraceSettings.Assigned())
                ConfigureFromTraceSettings();
            else
                ConfigureFromAppSettings();

            isConfigured = true;
        }

        public void Fatal(string message, bool doIndent = false)
        {
            Fatal(BuildMessagePack(NTraceLevel.Fatal, new Lazy<string>(() => message), null), doIndent);
        }

        public void Fatal(Exception e, bool doIndent = false)
        {
            // With only an exception, the message is empty and listeners take their content from
            // Ex.
            Fatal(BuildMessagePack(NTraceLevel.Fatal, new Lazy<string>(() => string.Empty), e), doIndent);
        }

        public void Fatal(string message, Exception e, bool doIndent = false)
        {
            Fatal(BuildMessagePack(NTraceLevel.Fatal, new Lazy<string>(() => message), e), doIndent);
        }

        public void Fatal(Lazy<string> message, Exception e, bool doIndent = false)
        {
            Fatal(BuildMessagePack(NTraceLevel.Fatal, message, e), doIndent);
        }

        /// <summary>
        /// Each level has one overload taking a ready pack, where the level check happens; the
        /// other overloads only build a pack and forward here.
        /// </summary>
        public void Fatal(TMsgPack mp, bool doIndent = false)
        {
            if (IsFatalEnabled)
                Add(mp, doIndent);
        }

        public void Error(string message, bool doIndent = false)
        {
            Error(BuildMessagePack(NTraceLevel.Error, new Lazy<string>(() => message), null), doIndent);
        }

        public void Error(Exception e, bool doIndent = false)
        {
            Error(BuildMessagePack(NTraceLevel.Error, new Lazy<string>(() => string.Empty), e), doIndent);
        }

        public void Error(string message, Exception e, bool doIndent = false)
        {
            Error(BuildMessagePack(NTraceLevel.Error, new Lazy<string>(() => message), e), doIndent);
        }

        public void Error(Lazy<string> message, Exception e = null, bool doIndent = false)
        {
            Error(BuildMessagePack(NTraceLevel.Error, message, e), doIndent);
        }

        public void Error(TMsgPack mp, bool doIndent = false)
        {
            if (IsErrorEnabled)
                Add(mp, doIndent);
        }

        public void Info(Lazy<string> message, Exception ex, bool doIndent = false)
        {
            Info(BuildMessagePack(NTraceLevel.Info, message, ex), doIndent);
        }

        public void Info(string message, Exception ex, bool doIndent = false)
        {
            // Plain strings are wrapped in a Lazy and forwarded, so the string and Lazy overloads
            // share one path to the pack.
            Info(new Lazy<string>(() => message), ex, doIndent);
        }

        public void Info(Lazy<string> message, bool doIndent = false)
        {
            Info(BuildMessagePack(NTraceLevel.Info, message, null), doIndent);
        }

        public void Info(string message, bool doIndent = false)
        {
            Info(new Lazy<string>(() => message), doIndent);
        }

        public void Info(TMsgPack mp, bool doIndent = false)
        {
            if (IsInfoEnabled)
                Add(mp, doIndent);
        }

        public void Warn(Lazy<string> message, Exception ex, bool doIndent = false)
        {
            Warn(BuildMessagePack(NTraceLevel.Warning, message, ex), doIndent);
        }

        public void Warn(string message, Exception ex, bool doIndent = false)
        {
            Warn(new Lazy<string>(() => message), ex, doIndent);
        }

        public void Warn(Lazy<string> message, bool doIndent = false)
        {
            Warn(BuildMessagePack(NTraceLevel.Warning, message, null), doIndent);
        }

        public void Warn(string message, bool doIndent = false)
        {
            Warn(new Lazy<string>(() => message), doIndent);
        }

        public void Warn(TMsgPack mp, bool doIndent = false)
        {
            if (IsWarningEnabled)
                Add(mp, doIndent);
        }

        public void Verbose(Lazy<string> message, Exception ex, bool doIndent = false)
        {
            Verbose(BuildMessagePack(NTraceLevel.Verbose, message, ex), doIndent);
        }

        public void Verbose(string message, Exception ex, bool doIndent = false)
        {
            Verbose(new Lazy<string>(() => message), ex, doIndent);
        }

        public void Verbose(Lazy<string> message, bool doIndent = false)
        {
            Verbose(BuildMessagePack(NTraceLevel.Verbose, message, null), doIndent);
        }

        public void Verbose(string message, bool doIndent = false)
        {
            Verbose(new Lazy<string>(() => message), doIndent);
        }

        public void Verbose(TMsgPack mp, bool doIndent = false)
        {
            if (IsVerboseEnabled)
                Add(mp, doIndent);
        }

        /// <summary>
        /// A level is enabled when either tLevel or the conditional level reaches it. Because
        /// tLevel is tested first with ||, the condition provider can only widen logging, never
        /// narrow it, and it is consulted only when tLevel alone is not enough.
        /// </summary>
        public bool IsFatalEnabled
        {
            get { return tLevel >= NTraceLevel.Fatal || GetConditionalTraceLevel() >= NTraceLevel.Fatal; }
        }

        public bool IsErrorEnabled
        {
            get { return tLevel >= NTraceLevel.Error || GetConditionalTraceLevel() >= NTraceLevel.Error; }
        }

        public bool IsWarningEnabled
        {
            get { return tLevel >= NTraceLevel.Warning || GetConditionalTraceLevel() >= NTraceLevel.Warning; }
        }

        public bool IsInfoEnabled
        {
            get { return tLevel >= NTraceLevel.Info || GetConditionalTraceLevel() >= NTraceLevel.Info; }
        }

        public bool IsVerboseEnabled
        {
            get { return tLevel >= NTraceLevel.Verbose || GetConditionalTraceLevel() >= NTraceLevel.Verbose; }
        }
    }
    #endregion

    /// <summary>
    /// Project başındaki configuration'dan
    /// </summary>
    internal class NTrace : NTraceBase<NTraceMsgPack, NTrace>
    {
    }
}
