using System;

namespace com.dalvarel.kimo
{
    /// <summary>
    /// Static event relay: any caller raises ExplanationRequested; with no subscribers, nothing
    /// happens.
    /// </summary>
    internal class KimoEvents
    {
        public static event Action<string> ExplanationRequested;

        public static void InvokeExplanationRequested(string text)
        {
            ExplanationRequested?.Invoke(text);
        }
    }
}
