/*
 * Alert level bit flags; Warning | Critical is 12, and All sets 0xff.
 */
namespace Melretro.SQLdm.Mobile.Models
{
    using System;

    [Flags]
    public enum SqlDmAlertState
    {
        None = 0,
        Normal = 1,
        Informational = 2,
        Warning = 4,
        Critical = 8,
        All = 0xff
    }
}
