using System;
using System.IO;
using ZENMETRA.Common.Utils.Extensions;
using System.Diagnostics;
using System.IO.Compression;
namespace ZENMETRA.Common.Utils.Diagnostics.Tracing
{
    /// <summary>
    /// Defines the <see cref="NTraceCustomWriter" />
    /// </summary>
    internal abstract class NTraceCustomWriter<TMsgPack> : TextWriterTraceListener
        where TMsgPack : NTraceMsgPack, new()
    {
        public NTraceCustomWriter()
            : base()
        {
        }

        public NTraceCustomWriter(Stream stream)
            : base(stream)
        {
        }

        public NTraceCustomWriter(TextWriter writer)
            : base(writer)
        {
        }

        #region Fail
        public override void Fail(string message)
        {
            base.Fail(message);
        }

        public override void Fail(string message, string detailMessage)
        {
            base.Fail(message, detailMessage);
        }

        #endregion

        /// <summary>
        ///  Returns Value indicating whether will recreate
        /// </summary>
        /// <returns></returns>
        public virtual bool RequiresRecreate()
        {
            // The default is false. Derived writers may override this to signal that they need
            // rebuilding.
            return false;
        }

        #region Write
        /// <summary>
        /// Every Write overload becomes a WriteLine, so each call produces a whole line.
        /// </summary>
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
        /// The category is dropped. The text is wrapped in a TMsgPack that carries its default
        /// level, Info.
        /// </summary>
        public override void Write(string message, string category)
        {
            WriteLine(new TMsgPack() { Message = new Lazy<string>(() => { return message; }) });
        }
        #endregion

        #region WriteLine
        public override void WriteLine(string message)
        {
            // Passes an empty category on to the overload that wraps the text in a TMsgPack.
            WriteLine(message, string.Empty);
        }

        public override void WriteLine(string message, string category)
        {
            WriteLine(new TMsgPack() { Message = new Lazy<string>(() => { return message; }) });
        }

        /// <summary>
        /// WriteLine With Category
        /// </summary>
        /// <param name="o"></param>
        /// <param name="category"></param>
        public override void WriteLine(object o, string category)
        {
            WriteLine(o);
        }

        /// <summary>
        /// Brief Implement about TraceListener
        /// </summary>
        /// <param name="o"></param>
        public override void WriteLine(object o)
        {
            // Only objects of exactly TMsgPack pass. Subclasses and other types are dropped
            // without output, and a null object throws NullReferenceException.
            if (o.GetType() != typeof(TMsgPack)) return;

            //Not supported Category
            TMsgPack msgPack = (TMsgPack)o;
            // Passes base.WriteLine as method groups. These bind to TextWriterTraceListener's
            // methods, not to the overrides, so output cannot loop back into this class.
            NTraceUtils.NTraceWriteLine<TMsgPack>(base.WriteLine, base.WriteLine, msgPack);
        }
        #endregion
    }
}
