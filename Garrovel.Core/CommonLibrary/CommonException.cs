using System;

namespace Garrovel.CommonLibrary
{
    /// <summary>
    /// An exception with the name of the operation it came from as its Source.
    /// </summary>
    public class CommonException : Exception
    {
        public CommonException(string source, Exception inner)
            : base(inner.Message, inner)
        {
            this.Source = source;
        }
    }
}
