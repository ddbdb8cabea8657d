/*
 * Checks NtfsInformation.GetFileIdentity on two fresh temporary files. On Windows NT, an identity
 * follows the file rather than the FileInfo object, and it differs between the two files. On other
 * systems it is null, as it is on every system for a file that does not exist.
 */
using System;
using System.IO;
using Bravaza.Model.Filesystem.Native;
using Xunit;

namespace Bravaza.Tests.Sync
{
    public class NtfsInformationTests
    {
        [Fact]
        public void WindowsGivesEachFileItsOwnIdentityAndOtherSystemsNone()
        {
            var first = new FileInfo(Path.GetTempFileName());
            var second = new FileInfo(Path.GetTempFileName());
            var information = new NtfsInformation();
            try
            {
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    // Two FileInfo objects for one path must give equal identities.
                    Assert.Equal(information.GetFileIdentity(first), information.GetFileIdentity(new FileInfo(first.FullName)));
                    Assert.NotEqual(information.GetFileIdentity(first), information.GetFileIdentity(second));
                }
                else
                {
                    Assert.Null(information.GetFileIdentity(first));
                }
                // A path that does not exist gives null instead of throwing.
                Assert.Null(information.GetFileIdentity(new FileInfo(first.FullName + ".missing")));
            }
            finally
            {
                first.Delete();
                second.Delete();
            }
        }
    }
}
