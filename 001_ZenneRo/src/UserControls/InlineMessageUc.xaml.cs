/*
 * Shows an InlineMessage bound through DataContext and, when its link is clicked, opens the link
 * only if it is an absolute http or https address.
 */
#region

using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using Bravaza.Model;
#endregion

namespace ZenneRo.UserControls
{
    /// <summary>
    /// Interaction logic for InlineMessageUc.xaml
    /// </summary>
    public partial class InlineMessageUc : UserControl
    {
        #region Constructors

        public InlineMessageUc()
        {
            InitializeComponent();
            // Subscribed once in the constructor, so every later DataContext change reaches the
            // handler below.
            DataContextChanged += new DependencyPropertyChangedEventHandler(OnDataContextChanged);
        }
        void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            
            // Only InlineMessage contexts are logged; null or other types are ignored.
            if (e.NewValue is InlineMessage)
            {
                
                Console.WriteLine((e.NewValue as InlineMessage).GetHashCode());    
            }
            
        }
        
        #endregion

        private void InlineLinkClicked(object sender, RoutedEventArgs e)
        {
            string link = (this.DataContext as InlineMessage).Link.ToString();
            Uri linkUri;
            // Relative links, malformed strings and schemes other than http and https fail this
            // test, and the click then does nothing.
            if (Uri.TryCreate(link, UriKind.Absolute, out linkUri)
                && (linkUri.Scheme == Uri.UriSchemeHttp || linkUri.Scheme == Uri.UriSchemeHttps))
            {
                Process.Start(link);
            }
        }
    }
}
