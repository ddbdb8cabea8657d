/*
 * Checks that a Share command given to WcfService reaches the static Callback with the folder and
 * window handle. Also checks that WcfServer.Init reuses a running server and builds a new one only
 * after Stop.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using Bravaza.Services;
using Xunit;

namespace Bravaza.Tests.Services
{
    public class WcfServiceTests
    {
        [Fact]
        public void ShareRunsTheCallbackWithTheFolder()
        {
            // A blocking collection lets the test wait up to five seconds for a callback that may
            // arrive on another thread.
            var calls = new BlockingCollection<string>();
            WcfService.Callback = (directory, hwnd) =>
            {
                calls.Add(directory.FullName + "|" + hwnd);
                return null;
            };
            IWcfService service = new WcfService();
            string folder = Path.GetTempPath();

            // Execute answers string.Empty even though the callback returns null.
            Assert.Equal(string.Empty, service.Execute(Command.Share, new IntPtr(7), new DirectoryInfo(folder)));
            Assert.True(calls.TryTake(out string call, 5000));
            Assert.Equal(new DirectoryInfo(folder).FullName + "|7", call);
        }

        [Fact]
        public void InitAfterStopStartsANewServer()
        {
            Func<DirectoryInfo, IntPtr, string> callback = (directory, hwnd) => null;
            var first = WcfServer.Init(callback);
            Assert.Same(first, WcfServer.Init(callback));
            // Once the first server stops, the next Init must create a different instance.
            first.Stop();

            var second = WcfServer.Init(callback);
            Assert.NotSame(first, second);
            second.Stop();
        }
    }
}
