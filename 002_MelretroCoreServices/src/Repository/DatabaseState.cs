namespace Melretro.CoreServices.Repository
{
    /// <summary>
    /// State of the repository database as the database server reports it.
    /// </summary>
    public class DatabaseState
    {
        /// <summary>True when the database accepts connections.</summary>
        public bool Online { get; set; }

        public string StateDescription { get; set; }
    }
}
