using System.Collections.Generic;

namespace Melretro.SQLdm.Mobile.Helpers
{
    /// <summary>One row of a query's result set: its columns' values by name, in the result set's order.</summary>
    public class DynamicRecord
    {
        public DynamicRecord(Dictionary<string, object> values)
        {
            Values = values;
        }

        public Dictionary<string, object> Values { get; }
    }
}
