/*
 * Reads the version, product and company attributes of the assembly that holds AssemblyUtils,
 * giving an empty string when an attribute is missing.
 */
using System.Reflection;

namespace CyneRex.Utils
{
    /// <summary>
    /// Reads the program assembly's attributes, set in the project file.
    /// </summary>
    public static class AssemblyUtils
    {
        private static Assembly ProgramAssembly => typeof(AssemblyUtils).Assembly;

        public static string? GetAssemblyVersion() => ProgramAssembly.GetName().Version?.ToString(3);

        public static string GetProductName() => ProgramAssembly.GetCustomAttribute<AssemblyProductAttribute>()?.Product ?? string.Empty;

        public static string GetCompanyName() => ProgramAssembly.GetCustomAttribute<AssemblyCompanyAttribute>()?.Company ?? string.Empty;
    }
}
