using System;

namespace DarkTonic.MasterAudio
{
    public static class UtilStrings
    {
        public static string TrimSpace(string untrimmed)
        {
            if (string.IsNullOrEmpty(untrimmed))
            {
                return string.Empty;
            }

            return untrimmed.Trim();
        }

        public static string ReplaceUnsafeChars(string source)
        {
            // Ampersands must be replaced first, or the & in the later &apos; and &quot; would be
            // escaped again.
            source = source.Replace("&", "&amp;");
            source = source.Replace("'", "&apos;");
            source = source.Replace("\"", "&quot;");
            return source;
        }
    }
}
