/*
 * Carries a second exception that happened while the primary load failure was being handled. The
 * nested exception travels alongside InnerException: constructors set it, GetObjectData writes it,
 * and the serialization constructor reads it back. ToString lays out type, message, primary and
 * nested exceptions in marked blocks.
 */
using System;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;

namespace CrtImplementationDetails
{
    [Serializable]
    internal class ModuleLoadExceptionHandlerException : ModuleLoadException
    {
        private const string formatString = "\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n";

        protected ModuleLoadExceptionHandlerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // The "NestedException" key must match the one written in GetObjectData, or
            // deserialization will not find the value.
            this.NestedException = (Exception)info.GetValue("NestedException", typeof(Exception));
        }

        public ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException)
            : base(message, innerException)
        {
            this.NestedException = nestedException;
        }

        public Exception NestedException
        {
            get
            {
                return this.nestedException;
            }
            set
            {
                this.nestedException = value;
            }
        }

        public override string ToString()
        {
            // Placeholders {0} to {3} are type, message, inner and nested; a null message or
            // exception prints as an empty string, so each block still appears with an empty body.
            return string.Format(formatString,
                                this.GetType(),
                                this.Message != null ? this.Message : string.Empty,
                                this.InnerException != null ? this.InnerException.ToString() : string.Empty,
                                this.NestedException != null ? this.NestedException.ToString() : string.Empty);
        }

        [SecurityCritical]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("NestedException", this.NestedException, typeof(Exception));
        }

        private Exception nestedException;
    }
}
