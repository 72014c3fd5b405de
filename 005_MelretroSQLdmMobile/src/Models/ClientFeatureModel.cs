/*
 * Extends AttributedUser with facts about the client device: its time-zone offset and
 * daylight-saving flag, its support for SVG and external help, and its screen width and height;
 * the log-on and sign-up models inherit these.
 */
using System.ComponentModel.DataAnnotations;
using Melretro.Newsfeed.Shared;
using Melretro.Newsfeed.Core.DataModel;
using System.Web;
using Melretro.Newsfeed.Core.Logic;
using Melretro.SQLdm.Mobile.Helpers;

namespace Melretro.SQLdm.Mobile.Models
{
    public class ClientFeatureModel : AttributedUser
    {
        #region Properties

        public int TimeZoneOffset { get; set; }

        public bool IsSvgSupported { get; set; }

        public bool IsExternalHelpSupported { get; set; }

        public bool IsDaylightSavingTime { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        #endregion
    }
}
