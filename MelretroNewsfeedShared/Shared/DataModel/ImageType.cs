namespace Melretro.Newsfeed.Shared.DataModel
{
    /// <summary>
    /// Format of an image's data. Egg marks a built-in picture.
    /// </summary>
    public enum ImageType
    {
        Jpg,
        Png,
        Gif,
        Bmp,
        Egg
    }
}
