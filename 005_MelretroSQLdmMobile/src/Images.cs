/*
 * HTTP handler that writes one image to the response. It picks the image source from the obj, img
 * or text request values, sets public caching headers for twelve hours and writes the bytes
 * inline. When no source yields data, the response is only flushed, with no body and no content
 * type set by this code.
 */
using System;
using System.Web;
using Melretro.SQLdm.Mobile.Helpers;

namespace Melretro.SQLdm.Mobile
{
    public class Images : IHttpHandler 
    {
        #region Constants

        /// <summary>
        /// Cache lifetime in hours, turned into one TimeSpan that is used for both Expires and
        /// max-age.
        /// </summary>
        private const int CACHEDURATION = 12;

        #endregion

        #region Methods

        public void ProcessRequest(HttpContext context)
        {
            int objectId = -1;
            int imageId = -1;
            Newsfeed.Shared.DataModel.ImageData data = null;
            TimeSpan cacheDuration;

            // The three sources are checked in order and each match overwrites data, so text beats
            // img and img beats obj when several are given; a failed TryParse still sets its out
            // value to 0.
            if (int.TryParse(context.Request["obj"], out objectId))
            {
                data = UIProcess.GetImage(objectId, null);
            }

            if (int.TryParse(context.Request["img"], out imageId))
            {
                data = UIProcess.GetImage(null, imageId);
            }

            if (!string.IsNullOrEmpty(context.Request["text"]))
            {
                data = Utility.ConvertTextToImage(context.Request["text"]);
            }
            
            if (data != null)
            {
                cacheDuration = new TimeSpan(CACHEDURATION, 0, 0);

                context.Response.ContentType = GetContentType(data.ImageType);
                context.Response.Cache.SetExpires(DateTime.Now.Add(cacheDuration));
                context.Response.Cache.SetMaxAge(cacheDuration);
                context.Response.Cache.SetCacheability(HttpCacheability.Public);
                context.Response.Cache.SetValidUntilExpires(true);
                // objectId is 0 here when obj was absent or not a number, which gives a filename
                // of 0.png.
                context.Response.AddHeader(
                    "content-disposition",
                    string.Format("inline; filename={0}.png", objectId));
                context.Response.BinaryWrite(data.Data);
            }

            context.Response.Flush();
        }

        /// <summary>
        /// Return the content type string given the imageType
        /// </summary>
        /// <param name="imageType"></param>
        /// <returns></returns>
        private static string GetContentType(Newsfeed.Shared.DataModel.ImageType imageType)
        {
            switch (imageType)
            {
                case Newsfeed.Shared.DataModel.ImageType.Bmp:
                    return "image/bmp";
                case Newsfeed.Shared.DataModel.ImageType.Gif:
                    return "image/gif";
                case Newsfeed.Shared.DataModel.ImageType.Jpg:
                    return "image/jpeg";
                case Newsfeed.Shared.DataModel.ImageType.Png:
                    return "image/png";
                // Any other image type falls back to image/jpeg.
                default:
                    return "image/jpeg";
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// True lets ASP.NET reuse one instance across requests; this works because the handler
        /// keeps no per-request state in fields.
        /// </summary>
        public bool IsReusable
        {
            get { return true; }
        }

        #endregion
    }
}
