/*
 * Dialog that asks for an email address and a folder. On OK it generates a random 16-letter
 * secret, such as "abcd efgh ijkl mnop", and returns it through SecretString with DialogResult
 * true. OK does nothing while either box is empty.
 */
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace ZenneRo.Dialogs
{
    /// <summary>
    /// Interaction logic for ShareWithAnyoneDialog.xaml
    /// </summary>
    public partial class ShareWithAnyoneDialog : Window
    {
        public ShareWithAnyoneDialog()
        {
            InitializeComponent();
            Loaded += (sender, args) =>
            {
                _folderBox.Focus();
            };
        }

        public string SecretString { get; set; }

        private const string Chars = "abcdefghijklmnopqrstuvwxyz";

        private void OkClick(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(_emailBox.Text)) return;
            if (string.IsNullOrEmpty(_folderBox.Text)) return;

            var random = RandomNumberGenerator.Create();

            var secret = new StringBuilder();

            for (int i = 0; i < 16; i++)
            {
                char c = Chars[NextIndex(random, Chars.Length)];
                secret.Append(c);

                // A space after the 4th, 8th and 12th letters gives four groups and a 19-character
                // string.
                if (i == 3 || i == 7 || i == 11)
                    secret.Append(" ");
            }

            SecretString = secret.ToString();
            DialogResult = true;

            Close();
        }

        private static int NextIndex(RandomNumberGenerator random, int count)
        {
            var buffer = new byte[1];
            // Rejection sampling keeps the letters equally likely. For count 26, 256 % 26 is 22,
            // so limit is 234 and bytes 234 to 255 are redrawn, leaving 9 byte values per letter.
            // count must be between 1 and 256.
            int limit = 256 - 256 % count;
            do
            {
                random.GetBytes(buffer);
            } while (buffer[0] >= limit);
            return buffer[0] % count;
        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
