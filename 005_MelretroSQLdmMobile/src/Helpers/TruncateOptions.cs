/*
 * Bit flags for truncation that combine with |, for example FinishWord | IncludeEllipsis gives 5.
 */
using Melretro.SQLdm.Mobile.Models;
using System;
using System.Security.Cryptography;

namespace Melretro.SQLdm.Mobile.Helpers
{
    [Flags]public enum TruncateOptions
    {
        None = 0,
        FinishWord = 1,
        AllowLastWordToGoOverMaxLength = 2,
        IncludeEllipsis = 4
    }
}
