using System;
using System.Diagnostics;
using ZENMETRA.Common.Types.Trace;
using ZENMETRA.Common.Utils.Extensions;

namespace ZENMETRA.Common.Utils.Diagnostics.Tracing
{
    internal class NTraceMsgPack
    {
        private static int? _currentProcessID = null;
        private static object procIDLocker = new object();
        /// <summary>
        /// The process ID is read once and cached. The check is repeated under the lock so
        /// Process.GetCurrentProcess runs only once when threads race.
        /// </summary>
        private static int GetCurrentProcessID()
        {
            if (_currentProcessID.NotAssigned())
            {
                lock (procIDLocker)
                {
                    //Reenterance prevent 
                    if (_currentProcessID.NotAssigned())
                    {
                        _currentProcessID = Process.GetCurrentProcess().Id;
                    }
                }
            }
            //via holder
            return _currentProcessID.Value;
        }

        public Lazy<string> Message;
        public Exception Ex;
        /// <summary>
        /// Messages built without a level are reported as Info.
        /// </summary>
        public NTraceLevel Level = NTraceLevel.Info;

        #region Brief Virtuals

        public virtual string GetCategoryString()
        {
            return string.Empty;
        }

        public virtual string GetValue()
        {
            // Message may be null. In that case the output has empty text instead of throwing.
            if (!Message.Assigned()) return string.Empty;
            return Message.Value;
        }
        #endregion

        #region CustomString
        public override string ToString()
        {
            // Produces, for example, "[Warning|PID1234] - text". Verbose messages add " @" and the
            // local time after the PID.
            return string.Format("[{0}|PID{1}{2}] - {3}",
                                    Level.ToString(),
                                    GetCurrentProcessID(),
                                    (Level == NTraceLevel.Verbose) ? " @" + DateTime.Now.ToString() : string.Empty,
                                    GetValue());
        }

        #endregion

        #region Tracer To NT Log Wrapper Method
        public System.Diagnostics.EventLogEntryType GetEventLogEntryType()
        {
            // Error is the result for any level not listed below.
            EventLogEntryType eventLevel = EventLogEntryType.Error;
            switch (this.Level)
            {
                case NTraceLevel.Warning:
                    eventLevel = EventLogEntryType.Warning;
                    break;

                case NTraceLevel.Fatal:
                case NTraceLevel.Error:
                    eventLevel = EventLogEntryType.Error;
                    break;

                case NTraceLevel.Info:
                case NTraceLevel.Verbose:
                    eventLevel = EventLogEntryType.Information;
                    break;
            }
            return eventLevel;
        }
        #endregion
    }
}
