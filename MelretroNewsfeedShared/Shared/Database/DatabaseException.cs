using System;
using System.Runtime.Serialization;

namespace Melretro.Newsfeed.Shared.Database
{
    /// <summary>
    /// A failure of the Newsfeed repository, with the database's error number (e.g. 547 when a row
    /// refers to one that no longer exists).
    /// </summary>
    [Serializable]
    public class DatabaseException : Exception
    {
        public DatabaseException(int number, string message)
            : base(message)
        {
            Number = number;
        }

        protected DatabaseException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            Number = info.GetInt32("Number");
        }

        public int Number { get; private set; }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("Number", Number);
        }
    }
}
