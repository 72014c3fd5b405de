using System.Collections.Generic;
using System.Dynamic;

namespace Melretro.SQLdm.Mobile.Helpers
{
    /// <summary>One row of a query's result set, whose columns read as members.</summary>
    public class DynamicRecord : DynamicObject
    {
        private readonly Dictionary<string, object> values;

        public DynamicRecord(Dictionary<string, object> values)
        {
            this.values = values;
        }

        public override IEnumerable<string> GetDynamicMemberNames()
        {
            return values.Keys;
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            return values.TryGetValue(binder.Name, out result);
        }
    }
}
