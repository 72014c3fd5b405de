/*
 * Two shared static string-to-int tables, each null until something assigns it.
 */
using System.Collections.Generic;
using System.Security.Principal;

internal class StringSwitchTables
{
    internal static Dictionary<string, int> FirstTable;
    internal static Dictionary<string, int> SecondTable;
}
