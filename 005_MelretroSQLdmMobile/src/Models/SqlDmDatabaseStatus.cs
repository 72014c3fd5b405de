/*
 * Database status bit flags that combine, for example ReadOnly | SingleUser is 0x1400. Normal is
 * 0, so HasFlag(Normal) is true for every value; test for it with == instead.
 */
namespace Melretro.SQLdm.Mobile.Models
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.Versioning;

    [Flags]
    public enum SqlDmDatabaseStatus
    {
        Normal = 0,
        Undetermined = 4,
        RestoringMirror = 8,
        Standby = 0x10,
        Loading = 0x20,
        PreRecovery = 0x40,
        Recovering = 0x80,
        Suspect = 0x100,
        Offline = 0x200,
        ReadOnly = 0x400,
        DboUseOnly = 0x800,
        SingleUser = 0x1000,
        Inaccessible = 0x2000,
        EmergencyMode = 0x8000,
        CleanlyShutdown = 0x40000000
    }
}
