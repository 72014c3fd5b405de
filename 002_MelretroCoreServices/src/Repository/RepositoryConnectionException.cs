using System;

namespace Melretro.CoreServices.Repository
{
    /// <summary>
    /// Thrown when the repository can't be reached or used; ErrorStatus says why.
    /// </summary>
    [Serializable]
    public class RepositoryConnectionException : Exception
    {
        public RepositoryConnectionStatus ErrorStatus { get; private set; }

        public RepositoryConnectionException(RepositoryConnectionStatus errorStatus, string message, Exception innerException = null)
            : base(message, innerException)
        {
            ErrorStatus = errorStatus;
        }
    }
}
