/*
 * Holds fixed values describing an available, required update with the download progress visible,
 * for binding update UI to sample data.
 */
using System.Windows;

namespace ZenneRo.UserControls
{
    public class MockUpdateData
    {
        public MockUpdateData()
        {
            UpdateAvailable = true;

            DownloadProgressVisiblity = Visibility.Visible;
            ClientUpdateAvailable = "New version available. Update required";
        }

        public string ClientUpdateAvailable { get; set; }
        public bool UpdateAvailable { get; set; }
        public Visibility DownloadProgressVisiblity { get; set; }
    }
}
