/*
 * Four alert levels valued 0 to 3, with Normal lowest and Critical highest.
 */
namespace Melretro.SQLdm.Mobile.Models
{
    public enum AlertStatus
    {
        Normal,
        Informational,
        Warning,
        Critical
    }
}
