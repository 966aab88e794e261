/*
 * Holds the message text shown when a command runs in Protected View.
 */
using System.Resources;

namespace ObroVik.AddIns.xlSelectSpecialCells
{
    public static partial class Consts
    {
        internal static string msgProtectViewMode = "This command is not available in Protected View.";
    }
}
