using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using ZenneRo.Helpers;
using Bravaza.Model;

namespace ZenneRo
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Chains to the parameterless constructor so InitializeComponent runs before the
        /// properties are set and DataContext points at the window.
        /// </summary>
        public AboutWindow(string version, string copyright)
            :this()
        {
            Copyright = copyright;
            Version = version;
            DataContext = this;
            // Escape reuses the OK handler, so both routes close the window the same way.
            KeyUp += (sender, args) =>
                         {
                             if (args.Key == Key.Escape)
                             {
                                 OkClick(sender, args);
                             }
                         };


            // ContentRendered is raised after the window first draws, so the view is reported only
            // once it is actually shown.
            ContentRendered += (sender, args) =>
                                   {
                                       BravazaAppContextFactory.AppContext.Analytics.NotifyAppView("AboutWindow");
                                   };

        }

        public AboutWindow()
        {
            // Inside the designer only, a sample version is supplied so the layout has text to
            // display.
            if(this.IsInDesignMode())
            {
                Version = "1.0.502.3454";
            }

            InitializeComponent();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Version { get; private set; }
        public string Copyright { get; private set; }

        private void OkClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

    }
}
