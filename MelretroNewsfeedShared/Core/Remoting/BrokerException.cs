using System;
using System.Runtime.Serialization;

namespace Melretro.Newsfeed.Core.Remoting
{
    /// <summary>
    /// The Newsfeed platform service could not be reached at its endpoint.
    /// </summary>
    [Serializable]
    public class BrokerException : Exception
    {
        public BrokerException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected BrokerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
