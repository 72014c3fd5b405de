namespace Melretro.CoreServices.Common.Rest
{
    /// <summary>
    /// This is the strictly defined set of verbs available for use in calling HttpWebRequests
    /// </summary>
    public enum HttpVerb
    {
        /// <summary>
        /// Member names are upper case so ToString() yields the method text directly.
        /// </summary>
        GET, POST, PUT, DELETE
    }
}
