namespace Infragistics.Controls.Timelines
{
    /// <summary>
    /// The kind of values an axis carries. DateTime values travel as doubles and are turned back
    /// into dates with <see cref="DateTimeHelper.FromDouble"/> for their labels.
    /// </summary>
    public enum DataType
    {
        /// <summary>Plain numbers.</summary>
        Numeric,

        /// <summary>Dates, carried as doubles.</summary>
        DateTime
    }
}
