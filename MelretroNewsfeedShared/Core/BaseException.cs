using System;
using System.Runtime.Serialization;

namespace Melretro.Newsfeed.Core
{
    /// <summary>
    /// An error of a Newsfeed component that carries the name of its kind (ExceptionType), so that
    /// callers can tell errors apart without a class for each.
    /// </summary>
    [Serializable]
    public class BaseException : Exception
    {
        public BaseException(string exceptionType, string message)
            : base(message)
        {
            ExceptionType = exceptionType;
        }

        public BaseException(string exceptionType, string message, Exception innerException)
            : base(message, innerException)
        {
            ExceptionType = exceptionType;
        }

        protected BaseException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            ExceptionType = info.GetString("ExceptionType");
        }

        public string ExceptionType { get; private set; }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("ExceptionType", ExceptionType);
        }
    }
}
