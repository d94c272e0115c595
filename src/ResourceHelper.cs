/*
 * Turns literal backslash escape sequences for line breaks in resource text into real newline
 * characters.
 */
namespace CyneRex.PetiteMonitor
{
    public static class ResourceHelper
    {
        public static string ProcessEscaping(this string text)
        {
            text = text.Replace(@"\r\n", "\n");
            text = text.Replace(@"\n", "\n");
            text = text.Replace(@"\r", "\n");
            return text;
        }
    }
}
