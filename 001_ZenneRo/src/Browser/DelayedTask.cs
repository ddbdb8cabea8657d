namespace ZenneRo.Browser
{
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// Runs work after a pause, without holding the calling thread.
    /// </summary>
    public static class DelayedTask
    {
        /// <summary>
        /// Starts the function once the delay has passed and gives its result through the task.
        /// </summary>
        public static Task<T> RunDelayed<T>(int delayMilliseconds, Func<T> function)
        {
            return Task.Delay(delayMilliseconds).ContinueWith(delay => function());
        }
    }
}
