using System;

namespace com.dalvarel.spellchecker
{
    static class EnvironmentHelper
    {
        internal static bool Is64BitOperatingSystem()
        {
            return Environment.Is64BitOperatingSystem;
        }
    }
}
