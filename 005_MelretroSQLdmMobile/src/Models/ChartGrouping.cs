/*
 * Eight chart groups, numbered 0 to 7 in declaration order.
 */
namespace Melretro.SQLdm.Mobile.Models
{
    using System;

    public enum ChartGrouping
    {
        CPU,
        Waits,
        Memory,
        Cache,
        Network,
        Sessions,
        Disk,
        Databases
    }
}
