namespace Melretro.CoreServices.Repository
{
    /// <summary>
    /// How the service last found its repository database.
    /// </summary>
    public enum RepositoryConnectionStatus
    {
        /// <summary>No connection could be made, or the repository has not been initialized yet.</summary>
        RepositoryUnavailable = 0,
        /// <summary>The repository is being created or upgraded.</summary>
        AlreadyInitializing,
        /// <summary>The repository is reachable and its schema matches this service.</summary>
        Connected,
        /// <summary>The repository schema was written by a newer service.</summary>
        IncompatibleVersion,
        /// <summary>The repository reports an expired licence.</summary>
        LicenseExpired
    }
}
