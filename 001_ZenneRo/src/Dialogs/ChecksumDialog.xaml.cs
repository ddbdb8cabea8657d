using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using ZenneRo.Helpers;
using WF = System.Windows.Forms;

namespace ZenneRo.Dialogs
{
    /// <summary>
    /// Shows the checksum of a file or folder under the work folder; see ContentChecksum.
    /// </summary>
    public partial class ChecksumDialog : Window
    {
        private readonly DirectoryInfo _root;

        public ChecksumDialog(DirectoryInfo root)
        {
            _root = root;
            InitializeComponent();
            _pathBox.Text = root.FullName;
        }

        private void BrowseClick(object sender, RoutedEventArgs e)
        {
            using (var folderBrowser = new WF.FolderBrowserDialog { SelectedPath = _pathBox.Text, ShowNewFolderButton = false })
            {
                if (folderBrowser.ShowDialog(this.GetIWin32Window()) == WF.DialogResult.OK)
                {
                    _pathBox.Text = folderBrowser.SelectedPath;
                }
            }
        }

        /// <summary>
        /// The checksum is computed off the UI thread, since a folder may hold many files.
        /// </summary>
        private void GenerateClick(object sender, RoutedEventArgs e)
        {
            // GetFullPath resolves relative and ".." segments first, so the prefix test below sees
            // the real location.
            string path = Path.GetFullPath(_pathBox.Text);
            // The root ends with exactly one separator whether or not FullName had one. The path
            // gets one too, so a sibling such as C:\workfolder does not pass as inside C:\work,
            // while the root itself does.
            string root = _root.FullName.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // Anything that is not an existing file is taken as a folder, and its Exists then
            // rejects paths that are neither.
            FileSystemInfo item = File.Exists(path) ? new FileInfo(path) : (FileSystemInfo)new DirectoryInfo(path);
            if (!item.Exists || !(path + Path.DirectorySeparatorChar).StartsWith(root, StringComparison.OrdinalIgnoreCase))
            {
                MessageBox.Show(this, "Choose a file or folder in " + _root.FullName);
                return;
            }

            // The button stays disabled until the continuation runs, on success and on failure
            // alike, so only one computation runs at a time.
            _generateButton.IsEnabled = false;
            _checksumBox.Text = string.Empty;
            Task.Factory.StartNew(() => ContentChecksum.Compute(item))
                .ContinueWith(task =>
                    {
                        _generateButton.IsEnabled = true;
                        // The continuation runs on the UI thread through the captured context. A
                        // failed task shows the message of its first inner exception instead of a
                        // checksum.
                        _checksumBox.Text = task.Exception == null ? task.Result : task.Exception.InnerException.Message;
                    }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private void CopyClick(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(_checksumBox.Text))
            {
                Clipboard.SetText(_checksumBox.Text);
            }
        }

        private void CloseClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
