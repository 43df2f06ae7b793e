using System;
using ZENMETRA.Common.Utils.Extensions;
using System.IO.Compression;

namespace ZENMETRA.Common.Utils.Diagnostics.Tracing
{
    /// <summary>
    /// Defines the <see cref="NTraceConsoleWriter" />
    /// </summary>
    /// <typeparam name="TMsgPack"></typeparam>
    internal class NTraceConsoleWriter<TMsgPack> : NTraceCustomWriter<TMsgPack>
        where TMsgPack : NTraceMsgPack, new()
    {
        /// <summary>
        /// Writes trace output to Console.Out as it is when the listener is constructed.
        /// </summary>
        public NTraceConsoleWriter()
            : base(Console.Out)
        {
        }
    }
}
