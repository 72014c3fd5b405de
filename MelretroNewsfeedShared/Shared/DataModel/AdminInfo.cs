using System;

namespace Melretro.Newsfeed.Shared.DataModel
{
    /// <summary>
    /// Contact details of the Newsfeed administrator, shown to users who need help.
    /// </summary>
    [Serializable]
    public class AdminInfo
    {
        public string Name { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
    }
}
