using System.IO;
using Xunit;
using ZenneRo.Initialization;

namespace Bravaza.Tests.Startup
{
    public class InstallerHelperTests
    {
        /// <summary>
        /// There is no msiexec here, so the installer cannot start.
        /// </summary>
        [Fact]
        public void AnInstallerThatCannotStartGivesFalse()
        {
            Assert.False(InstallerHelper.StartInstallerProcess(new FileInfo(Path.Combine(Path.GetTempPath(), "Bravaza Setup.msi"))));
        }
    }
}
