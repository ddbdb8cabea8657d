/*
 * Checks that RunAtStartup writes the program's path, in quotes, as the Bravaza value under the
 * current user's Run key, and that turning it off removes the value.
 */
using Microsoft.Win32;
using Xunit;
using ZenneRo.Helpers;

namespace Bravaza.Tests.Startup
{
    /// <summary>
    /// Mono emulates the registry under ~/.mono.
    /// </summary>
    public class RunAtStartupTests
    {
        private const string RunKeyPath = @"Software\Microsoft\Windows\CurrentVersion\Run";

        [Fact]
        public void WritesAndRemovesTheRunValue()
        {
            RunAtStartup.Set(true, "/opt/Bravaza/Bravaza.exe");
            using (var run = Registry.CurrentUser.OpenSubKey(RunKeyPath))
            {
                Assert.Equal("\"/opt/Bravaza/Bravaza.exe\"", run.GetValue("Bravaza"));
            }

            RunAtStartup.Set(false, null);
            // The value is already gone here, so this second removal must pass without throwing.
            RunAtStartup.Set(false, null);
            using (var run = Registry.CurrentUser.OpenSubKey(RunKeyPath))
            {
                Assert.Null(run.GetValue("Bravaza"));
            }
        }
    }
}
