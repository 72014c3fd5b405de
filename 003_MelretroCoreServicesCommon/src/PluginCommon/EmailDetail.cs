using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PluginCommon
{
    /// <summary>
    /// An invitation to send (POST /InviteUser): who it goes to and the web address the invited user opens.
    /// </summary>
    [DataContract]
    public class EmailDetail
    {
        [DataMember] public string FromAddr { get; set; }
        [DataMember] public string ReplyToAddr { get; set; }
        [DataMember] public string ToList { get; set; }
        [DataMember] public string CCList { get; set; }
        [DataMember] public string WebURL { get; set; }

        /// <summary>
        /// The addresses, keyed as EmailSettings reads them; the caller adds the server settings.
        /// </summary>
        public Dictionary<string, object> ToEmailSettings()
        {
            return new Dictionary<string, object>
            {
                { "FromAddr", FromAddr },
                { "ReplyToAddr", ReplyToAddr },
                { "ToList", ToList },
                { "CCList", CCList }
            };
        }
    }
}
