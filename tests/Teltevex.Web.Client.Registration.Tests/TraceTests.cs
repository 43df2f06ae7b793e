/*
 * Checks tracing in four cases. A fatal entry with only an exception reaches the Trace listeners,
 * and a condition provider can turn verbose on. Configure sets RootPath for its own trace type,
 * and the file writer appends to an existing file.
 */
using System;
using System.Diagnostics;
using System.IO;
using ZENMETRA.Common.Types.Settings;
using ZENMETRA.Common.Types.Trace;
using ZENMETRA.Common.Utils.Diagnostics.Tracing;
using Xunit;

namespace Teltevex.Web.Client.Registration.Tests
{
    /// <summary>
    /// Tracing; one class, since Trace.Listeners is shared by the whole process.
    /// </summary>
    public class TraceTests
    {
        /// <summary>
        /// Passing itself as the second type argument gives OtherTrace a closed NTraceBase type of
        /// its own, separate from NTrace's.
        /// </summary>
        internal class OtherTrace : NTraceBase<NTraceMsgPack, OtherTrace> { }

        internal class VerboseCondition : INTraceConditionProvider
        {
            public NTraceConditionResult ConditionEvaluation() { return new NTraceConditionResult(true, NTraceLevel.Verbose); }
        }

        [Fact]
        public void Fatal_with_only_an_exception_is_written()
        {
            var text = new StringWriter();
            var listener = new TextWriterTraceListener(text);
            Trace.Listeners.Add(listener);
            try
            {
                NTrace.Instance().Fatal(new InvalidOperationException("disk gone"));
                listener.Flush();
                Assert.Contains("[Fatal", text.ToString());
            }
            finally
            {
                // Removed in finally, so a failed assertion leaves no listener in the shared
                // collection.
                Trace.Listeners.Remove(listener);
            }
        }

        [Fact]
        public void Condition_provider_can_enable_verbose()
        {
            // Verbose is off before any condition provider is set.
            Assert.False(NTrace.Instance().IsVerboseEnabled);
            NTrace.TraceCondition = new VerboseCondition();
            try
            {
                Assert.True(NTrace.Instance().IsVerboseEnabled);
            }
            finally
            {
                // Reset to null so the provider stays out of later tests.
                NTrace.TraceCondition = null;
            }
        }

        [Fact]
        public void Configure_sets_the_root_path_of_its_own_trace_type()
        {
            // With every output off, the test checks only that RootPath becomes the application
            // base folder.
            OtherTrace.TraceSettings = new NTraceSettings { EnableConsoleLog = false, EnableFileLog = false, EnableEventLog = false };
            OtherTrace.Instance().Configure();
            Assert.Equal(AppDomain.CurrentDomain.BaseDirectory, OtherTrace.RootPath);
        }

        [Fact]
        public void File_writer_appends_to_an_existing_log()
        {
            var file = Path.GetTempFileName();
            File.WriteAllText(file, "earlier entry" + Environment.NewLine);
            using (var writer = new NTraceFileWriter<NTraceMsgPack>(file))
            {
                writer.WriteLine("new entry");
            }

            var text = File.ReadAllText(file);
            File.Delete(file);
            // The earlier entry must still come first, which shows the writer appended rather than
            // overwrote.
            Assert.StartsWith("earlier entry", text);
            Assert.Contains("new entry", text);
        }
    }
}
