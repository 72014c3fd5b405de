/*
 * Defines an exception whose category enum is passed to the base class as a string and parsed back
 * into the enum on read. It also defines two plain data holders: one for a user's permission on an
 * asset and one for a titled message.
 */
using System;
using System.Runtime.Serialization;
using Melretro.Newsfeed.Core;
using Melretro.Newsfeed.Shared.DataModel;

namespace Melretro.SQLdm.Mobile.Helpers
{
    public class UIProcessException : BaseException
    {
        public UIProcessException(UIProcessExceptionType exceptionType, string message)
            :base(exceptionType.ToString(), message)
        { }

        public UIProcessException(UIProcessExceptionType exceptionType, string message, Exception innerException)
            :base(exceptionType.ToString(), message, innerException)
        { }

        /// <summary>
        /// Lets the serialization infrastructure rebuild the exception from stored data; the base
        /// class restores its fields.
        /// </summary>
        private UIProcessException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }

        public UIProcessExceptionType ExceptionType
        {
            get
            {
                // Reverses the ToString done in the constructors. Enum.Parse throws if the stored
                // string doesn't parse as a UIProcessExceptionType.
                return (UIProcessExceptionType)Enum.Parse(typeof(UIProcessExceptionType), base.ExceptionType);
            }
            
        }
    }

    public class UserPermission
    {
        public int AppId { get; set; }
        public int AssetId { get; set; }
        public int? AppAssetId { get; set; }
        public Permission Rights { get; set; }
    }

    public class ExceptionMessage
    {
        public string Title { get; set; }
        public string Message { get; set; }
    }
}
