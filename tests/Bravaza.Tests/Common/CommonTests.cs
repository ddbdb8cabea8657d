using System;
using System.IO;
using Bravaza.Common;
using Xunit;

namespace Bravaza.Tests.Common
{
    public class CommonTests
    {
        [Fact]
        public void GuidStringIs32HexDigitsAndParsesBackToAnEqualGuid()
        {
            var guid = GuidFactory.CreateNewGuid();
            string text = guid.ToString();

            Assert.Matches("^[0-9a-f]{32}$", text);
            Assert.Equal(guid, new BravazaGuid(text));
            Assert.Equal(guid.GetHashCode(), new BravazaGuid(text).GetHashCode());
            Assert.NotEqual(guid, new BravazaGuid());
        }

        [Fact]
        public void TryUpToNTimesRetriesAndRethrowsTheLastFailure()
        {
            int tries = 0;
            Action succeedsOnThird = () => { if (++tries < 3) throw new IOException("busy"); };
            succeedsOnThird.TryUpToNTimes(5, 1);
            Assert.Equal(3, tries);

            tries = 0;
            Action alwaysFails = () => throw new IOException("try " + ++tries);
            var e = Assert.Throws<IOException>(() => alwaysFails.TryUpToNTimes(3, 1));
            Assert.Equal("try 3", e.Message);
        }

        [Fact]
        public void ReplaceFirstReplacesOnlyTheFirstOccurrence()
        {
            Assert.Equal("new/old/x", "old/old/x".ReplaceFirst("old", "new"));
            Assert.Equal("abc", "abc".ReplaceFirst("z", "y"));
        }
    }
}
