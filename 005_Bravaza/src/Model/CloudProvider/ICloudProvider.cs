/*
 * Cloud storage provider contract: an installation event and a per-directory availability check.
 */
using System.IO;
using Bravaza.Services.Analytics;
using System;

namespace Bravaza.Model.CloudProvider
{
    public interface ICloudProvider
    {
        event EventHandler Installed;

        bool AssertAvailableInCloud(DirectoryInfo dir);
    }
}
