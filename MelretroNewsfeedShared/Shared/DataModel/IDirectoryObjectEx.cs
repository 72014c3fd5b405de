namespace Melretro.Newsfeed.Shared.DataModel
{
    /// <summary>
    /// A directory object with its social links: whom it follows and favours, who follows and favours it.
    /// </summary>
    public interface IDirectoryObjectEx : IDirectoryObject
    {
        /// <summary>Ids of the objects this object has as favourites.</summary>
        int[] Favorites { get; set; }
        /// <summary>Ids of the objects this object follows.</summary>
        int[] Following { get; set; }
        /// <summary>Ids of the users who follow this object.</summary>
        int[] Followers { get; set; }
        /// <summary>Ids of the users who have this object as a favourite.</summary>
        int[] Favorited { get; set; }
        /// <summary>The object this one belongs to (an asset's application), if any.</summary>
        int? OwnerId { get; set; }
    }
}
