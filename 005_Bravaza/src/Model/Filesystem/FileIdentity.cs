using System;
using System.Collections.Generic;
using System.Globalization;

namespace Bravaza.Model.Filesystem
{
    /// <summary>
    /// Unique identifier of a file or folder on a fixed volume (local or network). Note that this has no meaning when
    /// the filesystem object is not fixed, eg. is on a CD-ROM, or on a removable volume (CD-RW, USB stick)
    /// </summary>
    [Serializable]
    public struct FileIdentity
    {
        /// <summary>
        /// Both the file id and the volume serial must match, so the same id on two volumes counts
        /// as two different files.
        /// </summary>
        private sealed class FileIdentityVolumeIdentityEqualityComparer : IEqualityComparer<FileIdentity>
        {
            public bool Equals(FileIdentity x, FileIdentity y)
            {
                return x._fileIdentity == y._fileIdentity && x._volumeSerialNumber == y._volumeSerialNumber;
            }

            public int GetHashCode(FileIdentity obj)
            {
                unchecked
                {
                    // unchecked lets the multiply wrap instead of throwing in a checked build. 397
                    // is an odd prime that spreads the bits.
                    return (obj._fileIdentity.GetHashCode()*397 ^ (int) obj._volumeSerialNumber);
                }
            }
        }

        private static readonly IEqualityComparer<FileIdentity> FileIdentityVolumeIdentityComparerInstance = 
                new FileIdentityVolumeIdentityEqualityComparer();
        private readonly long _fileIdentity;
        private readonly uint _volumeSerialNumber;

        public FileIdentity(uint highIdentity, uint lowIdentity, uint volumeSerialNumber)
        {
            // not simply a cast, as that does not fill the higher bits with the same value
            long high = highIdentity;
            // Example: high 0x1 and low 0x2 give 0x0000000100000002. A high value above 0x7FFFFFFF
            // makes the id negative.
            _fileIdentity = (high << 32);
            // The uint is widened to long without sign extension, so the low half never spills
            // into the high half.
            _fileIdentity += lowIdentity;
            _volumeSerialNumber = volumeSerialNumber;
        }

        /// <summary>
        /// Parses the ToString form: the volume serial in hex, a colon, then the file id in hex.
        /// Bad hex throws FormatException, and any colon count other than one throws
        /// ArgumentException.
        /// </summary>
        public FileIdentity(string identity)
        {
            if (identity == null)
                throw new ArgumentNullException("identity");

            var parts = identity.Split(':');
            if (parts.Length != 2)
                throw new ArgumentException(identity);

            _volumeSerialNumber = uint.Parse(parts[0], NumberStyles.HexNumber);
            // Hex parsing reads 16 digits as two's complement, so negative ids written by ToString
            // read back unchanged.
            _fileIdentity = long.Parse(parts[1], NumberStyles.HexNumber);
        }

        public static IEqualityComparer<FileIdentity> FileIdentityVolumeIdentityComparer
        {
            get { return FileIdentityVolumeIdentityComparerInstance; }
        }

        public long Identity
        {
            get { return _fileIdentity; }
        }

        public uint VolumeSerialNumber
        {
            get { return _volumeSerialNumber; }
        }

        public override string ToString()
        {
            // Fixed widths, 8 hex digits for the serial and 16 for the id, e.g.
            // 0000abcd:0000000100000002.
            return string.Format("{0:x8}:{1:x16}", VolumeSerialNumber, _fileIdentity);
        }

        /// <summary>
        /// Ignores the volume serial.
        /// </summary>
        public bool HasSameFileIdentity(long other)
        {
            return other == _fileIdentity;
        }
    }
}
