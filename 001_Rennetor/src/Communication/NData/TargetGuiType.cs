/*
 * Decides whether a GUI-type tag applies here: null, "ALL" and "DOTNET" match, compared
 * case-sensitively.
 */
using System;

namespace Communication.NData
{
    public class TargetGuiType
    {
        public static bool IsTargetGuiType(String targetGuiTypeStr)
        {
            return (targetGuiTypeStr == null || targetGuiTypeStr.Equals("ALL") || targetGuiTypeStr.Equals("DOTNET"));
        }
    }
}
