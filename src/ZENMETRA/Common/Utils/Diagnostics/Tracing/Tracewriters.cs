/*
 * Provides the Trace listeners the tracer uses, along with the text helpers they need. The event
 * log listener accepts only message packs, turns its other Write and WriteLine forms into packs,
 * and writes each one through NTraceUtils, shortening entries that the event log rejects. The file
 * listener appends to a named file and reports through RequiresRecreate when the file has reached
 * its size limit, so the owner can swap in a new one. NTraceUtils flattens exception chains into
 * text, and NTraceConditionResult carries a dynamic level decision.
 */
using System;
using System.Net.Mail;
using System.Diagnostics;
using System.Text;
using ZENMETRA.Common.Utils.Extensions;
using ZENMETRA.Common.Utils.Settings;
using System.IO;
using System.ComponentModel;
using ZENMETRA.Common.Types.Trace;
using ZENMETRA.Common.Types.Patterns;

namespace ZENMETRA.Common.Utils.Diagnostics.Tracing
{
    internal class NTraceEventLogWriter<TMsgPack> : TraceListener where TMsgPack : NTraceMsgPack, new()
    {
        private EventLog _EventLog;

        public NTraceEventLogWriter()
        {
        }

        /// <summary>
        /// If the source is already registered under a different log, it is deleted first so it can
        /// be bound to logName; any failure there is ignored.
        /// </summary>
        public NTraceEventLogWriter(string logName, string machineName, string source)
        {
            try
            {
                string curLogName = EventLog.LogNameFromSourceName(source, machineName);
                if (curLogName.Assigned() && curLogName != logName)
                    EventLog.DeleteEventSource(source);
            }
            catch { }

            _EventLog = new EventLog(logName, machineName, source);
        }

        /// <summary>
        /// Writes one entry cut to maxKb*1024 characters and retries one kilobyte shorter whenever
        /// the event log throws Win32Exception or ArgumentException. Starting from 32, the attempts
        /// are 32, 31, 30, 29 and 28 KB (32768 down to 28672 characters); a failure at 28 rethrows.
        /// </summary>
        private void Internal_WriteLineMsgPack(string message, object o, int maxKb)
        {
            Action<Exception> retryShorter = ex =>
            {
                if (maxKb <= 28)
                    throw ex;
                else
                {
                    maxKb--;
                    Internal_WriteLineMsgPack(message, o, maxKb);
                }
            };

            const int charsPerKb = 1024;

            try
            {
                TMsgPack tmsg = (TMsgPack)o;

                // When the pack has an exception, the entry body is the full exception chain with
                // stack traces, not the passed message.
                string msgBodyContent = tmsg.Ex.Assigned() ? NTraceUtils.GetExceptionMessageWithStackTrace(tmsg.Ex) : message;

                int maxKbSize = maxKb * charsPerKb;

                if (msgBodyContent.Length > maxKbSize)
                    msgBodyContent = msgBodyContent.Substring(0, maxKbSize);

                _EventLog.WriteEntry(msgBodyContent, tmsg.GetEventLogEntryType());
            }
            catch (Win32Exception win32Ex)
            {
                retryShorter(win32Ex);
            }
            catch (ArgumentException argEx)
            {
                retryShorter(argEx);
            }
        }

        private void WriteLineMsgPack(string message, object o)
        {
            // 32 KB is the starting size for the shrink-and-retry loop.
            Internal_WriteLineMsgPack(message, o, 32);
        }

        public override void Fail(string message)
        {
            base.Fail(message);
        }

        public override void Fail(string message, string detailMessage)
        {
            base.Fail(message, detailMessage);
        }

        /// <summary>
        /// Always false here; event log entries never need a new target.
        /// </summary>
        public virtual bool RequiresRecreate()
        {
            return false;
        }

        public override void Write(object o)
        {
            WriteLine(o);
        }

        public override void Write(string message)
        {
            WriteLine(message);
        }

        public override void Write(object o, string category)
        {
            WriteLine(o);
        }

        /// <summary>
        /// A string becomes a new pack with only Message set, and the category is not kept.
        /// </summary>
        public override void Write(string message, string category)
        {
            WriteLine(new TMsgPack() { Message = new Lazy<string>(() => message) });
        }

        public override void WriteLine(string message)
        {
            WriteLine(message, String.Empty);
        }

        public override void WriteLine(string message, string category)
        {
            WriteLine(new TMsgPack() { Message = new Lazy<string>(() => message) });
        }

        public override void WriteLine(object o, string category)
        {
            WriteLine(o);
        }

        /// <summary>
        /// The exact-type check silently drops anything else, including subclasses of TMsgPack;
        /// strings arrive here already wrapped by the string overloads.
        /// </summary>
        public override void WriteLine(object o)
        {
            if (o.GetType() != typeof(TMsgPack))
                return;

            TMsgPack msg = (TMsgPack)o;
            // The helper writes the pack's text and, if the pack has an exception, a second entry
            // for it.
            NTraceUtils.NTraceWriteLine<TMsgPack>(WriteLineMsgPack, msg);
        }
    }

    internal class NTraceFileWriter<TMsgPack> : NTraceCustomWriter<TMsgPack> where TMsgPack : NTraceMsgPack, new()
    {
        private const string FilePfx = "NTraceLog_";    // file name .. NTraceLog_20120510.log
        private const string FileExt = ".log";
        private string fFileName = string.Empty;
        private int fMaxFileSize = 0;

        /// <summary>
        /// maxFileSize is in megabytes (see GetChunkSize). A value of 0 disables size-based
        /// recreation. An existing file is appended to.
        /// </summary>
        public NTraceFileWriter(string filename, int maxFileSize) : base(new FileStream(filename, System.IO.FileMode.Append))
        {
            this.fFileName = filename;
            this.fMaxFileSize = maxFileSize;
        }

        public NTraceFileWriter(string filename) : this(filename, 0) { }

        /// <summary>
        /// Converts megabytes to bytes, e.g. 10 gives 10 × 1024 × 1024 = 10485760.
        /// </summary>
        protected virtual int GetChunkSize()
        {
            return fMaxFileSize * 1024 * 1024;
        }

        /// <summary>
        /// True only once the file exists and has reached the chunk size; a missing file or a size
        /// limit of 0 never asks for recreation.
        /// </summary>
        public override bool RequiresRecreate()
        {
            bool fileexists = System.IO.File.Exists(this.fFileName);

            if (!fileexists)
                return false;

            if (fMaxFileSize > 0)
                return new FileInfo(this.fFileName).Length >= GetChunkSize();

            return false;
        }
    }

    internal static class NTraceUtils
    {
        /// <summary>
        /// Delegate shapes the NTraceWriteLine helpers use to reach a listener's write methods.
        /// </summary>
        public delegate void BaseWriteLine(string message);
        public delegate void BaseWriteLineCtg(string message, string category);
        public delegate void BaseWriteLineMsgPack(string message, object msgPack);

        /// <summary>
        /// Recurses to the innermost exception first, so the builder lists details innermost-first,
        /// each block with Message, Source, TargetSite and StackTrace. Without a builder, the
        /// innermost exception's message is passed back up through each outer level unchanged.
        /// </summary>
        private static string FetchDetailsAndReturnRealMsg(Exception ex, StringBuilder sb = null)
        {
            string realMsg = String.Empty;
            if (ex.InnerException.Assigned())
                realMsg = FetchDetailsAndReturnRealMsg(ex.InnerException, sb);

            if (sb.Assigned())
            {
                if (sb.Length > 0)
                    sb.Append(Environment.NewLine);
                sb.AppendLine(Environment.NewLine + "Message: " + ex.Message);
                sb.AppendLine(Environment.NewLine + "Source: " + ex.Source);
                sb.AppendLine(Environment.NewLine + "TargetSite: " + ex.TargetSite);
                sb.AppendLine(Environment.NewLine + "StackTrace: " + ex.StackTrace);
            }

            if (!realMsg.Assigned())
                return sb.Assigned() ? sb.ToString() : ex.Message;

            return realMsg;
        }

        /// <summary>
        /// Writes the pack text and then the innermost exception message as a second line, passing
        /// the category along when the pack has one.
        /// </summary>
        public static void NTraceWriteLine<TMsgPack>(BaseWriteLineCtg writelineCtgDlg, BaseWriteLine writelineDlg, TMsgPack content) where TMsgPack : NTraceMsgPack
        {
            String category = content.GetCategoryString();

            if (category.Assigned())
                writelineCtgDlg(content.ToString(), category);
            else
                writelineDlg(content.ToString());

            if (content.Ex.Assigned())
            {
                if (category.Assigned())
                    writelineCtgDlg(NTraceUtils.GetBaseExceptionMessage(content.Ex), category);
                else
                    writelineDlg(NTraceUtils.GetBaseExceptionMessage(content.Ex));
            }
        }

        public static void NTraceWriteLine<TMsgPack>(BaseWriteLineMsgPack writelineDlg, TMsgPack content) where TMsgPack : NTraceMsgPack
        {
            String category = content.GetCategoryString();

            // The pack travels with the text so the receiver can read its exception and entry
            // type.
            writelineDlg(content.ToString(), content);

            if (content.Ex.Assigned())
                writelineDlg(NTraceUtils.GetBaseExceptionMessage(content.Ex), content);
        }

        public static string GetBaseExceptionMessage(Exception e)
        {
            return FetchDetailsAndReturnRealMsg(e, null);
        }

        /// <summary>
        /// Returns the builder's full chain text; the recursion's own return value is not used
        /// here.
        /// </summary>
        public static string GetExceptionMessageWithStackTrace(Exception e)
        {
            StringBuilder sb = new StringBuilder();

            FetchDetailsAndReturnRealMsg(e, sb);

            return sb.ToString();
        }
    }

    /// <summary>
    /// Returned by a trace condition provider; the level applies only when Result is true and
    /// TraceLevel has a value.
    /// </summary>
    [Serializable]
    internal class NTraceConditionResult
    {
        public NTraceConditionResult(bool result, NTraceLevel? verbosity = null)
        {
            this.Result = result;
            this.TraceLevel = verbosity;
        }

        public bool Result { get; private set; }
        public NTraceLevel? TraceLevel { get; private set; }
    }

}
