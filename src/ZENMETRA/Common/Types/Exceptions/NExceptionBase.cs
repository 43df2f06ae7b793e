/*
 * Abstract serializable base for exceptions. It offers the standard set of constructors, including
 * the serialization constructor that derived types need in order to be rebuilt when deserialized.
 */
using System;

namespace ZENMETRA.Common.Types.Exceptions
{
    [Serializable]
    internal abstract class NExceptionBase : Exception
    {
        public NExceptionBase()
        {
        }
        public NExceptionBase(string message)
            : base(message)
        {
        }
        public NExceptionBase(string message, Exception inner)
            : base(message, inner)
        {
        }
        protected NExceptionBase(
        System.Runtime.Serialization.SerializationInfo info,
        System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
