/*
 * Ten cache entry kinds numbered 0 to 9 by position, so inserting a member renumbers every later
 * one.
 */
using Melretro.SQLdm.Mobile.Models;
using System.Web;
using System.Web.Caching;

namespace Melretro.SQLdm.Mobile.Helpers
{
    public enum CacheItem
    {
        Asset,
        AssetOverview,
        AssetAlerts,
        AssetMetric,
        AssetAgent,
        AssetSession,
        AssetDatabase,
        AssetsForUser,
        QueryTemplates,
        Disks
    }
}
