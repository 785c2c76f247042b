/*
 * Base exception type deriving from ApplicationException, with the usual constructors for a
 * message, an inner exception and serialization data for the [Serializable] form.
 */
using System;
using System.Runtime.Serialization;

namespace ICSharpCode.SharpZipLib
{
    [Serializable]
    public class SharpZipBaseException : ApplicationException
    {
        protected SharpZipBaseException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public SharpZipBaseException()
        {
        }

        public SharpZipBaseException(string message) : base(message)
        {
        }

        public SharpZipBaseException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
