using System;

namespace Melretro.Newsfeed.Shared.DataModel
{
    /// <summary>
    /// An image of a directory object.
    /// </summary>
    [Serializable]
    public class ImageData
    {
        public int ImageId { get; set; }
        public ImageType ImageType { get; set; }
        public byte[] Data { get; set; }
    }
}
