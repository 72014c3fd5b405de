/*
 * Defines shared numeric error codes and a product-feature enum. CommonErrorCode covers 0 up to
 * its cap of 10000, and CoreErrorCode starts just above it at 10001 with its own cap of 20000, so
 * the values shown never overlap. Core codes are grouped in blocks with gaps between them, such as
 * 10100 for licenses and 10200 for databases.
 */
using System.ComponentModel;

namespace Melretro.CoreServices.Common
{
    /// <summary>
    /// Basic set of error codes shared between the Business and Service tiers.
    /// </summary>
    public enum CommonErrorCode
    {
        OK = 0,
        /// <summary>
        /// The Description text comes from System.ComponentModel and can be read back through
        /// reflection.
        /// </summary>
        [Description("This is the maximum error code to ever use within common")]
        MaxErrorCode = 10000
    }

    /// <summary>
    /// ErrorCode return errors from the Health Service
    /// </summary>
    public enum CoreErrorCode
    {
        // General Errors
        GeneralError = 10001,
        DestinationNetworkUnreachable = 10002,
        HostUnreachable = 10003,

        InstanceAlreadyExists = 10004,

        SqlServerConnectionFailure = 10005,
        SqlServerVersionReadFailure = 10006,
        SqlVersionNotSupported = 10007,
        SqlServerAuthFailure = 10008,
        SqlServerException = 10009,

        FailedToFindInstance =10010,
        InstanceHasAlreadyBeenRemoved =10011,
        InstanceIsNotRegistered = 10012,


        // Repository connection/configuration errors
        RepositoryConnectionPending = 10013,
        RepositoryIncorrect = 10014,
        RepositoryIncompatibleVersion = 10015,
        RepositoryConnectionTimeout = 10016,
        RepositoryNetworkUnreachable = 10017,
        RepositoryHostUnreachable = 10018,
        RepositoryUnknown = 10019,
        RepositoryNotConfigured = 10020,
        RepositoryAuthFailure = 10021,
        RepositoryMaintenanceRunning = 10022,
        RepositoryUnknownStatus = 10023,

        // License Errors
        ExpiredLicense = 10100,
        LicenseCountExceeded = 10101,

        FailedToFindDatabase = 10200,


        /// <summary>
        /// Upper bound of the core range; every other CoreErrorCode listed is below it.
        /// </summary>
        MaxErrorCode = 20000,
    }

    /// <summary>
    /// Any is 0, so it is the value of an unset ProductFeature.
    /// </summary>
    public enum ProductFeature {
        Any = 0,
        RepositoryDatabase = 1,
    }

}
