using System;
using System.Threading;

namespace Bravaza.Common
{
    public static class ExtensionMethods
    {
        /// <summary>
        /// Returns the text with the first occurrence of oldValue replaced by newValue, or the text
        /// itself when oldValue does not occur.
        /// </summary>
        public static string ReplaceFirst(this string text, string oldValue, string newValue)
        {
            int index = text.IndexOf(oldValue, StringComparison.Ordinal);
            if (index < 0)
            {
                return text;
            }
            return text.Substring(0, index) + newValue + text.Substring(index + oldValue.Length);
        }

        /// <summary>
        /// Runs the action, and after a failure waits delayMs and tries again, up to times tries in
        /// all. When the last try fails too, its exception is thrown.
        /// </summary>
        public static void TryUpToNTimes(this Action action, int times, int delayMs)
        {
            for (int tryNumber = 1; ; tryNumber++)
            {
                try
                {
                    action();
                    return;
                }
                catch (Exception)
                {
                    if (tryNumber >= times)
                    {
                        throw;
                    }
                }
                Thread.Sleep(delayMs);
            }
        }
    }
}
