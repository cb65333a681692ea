/*
 * Only centers itself on screen and loads its XAML-defined content; it has no fields or event
 * handlers.
 */
#pragma warning disable 1591

using System.Windows;

namespace App.Windows
{
    public sealed partial class SplashWindow : Window
    {
        public SplashWindow()
        {
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.InitializeComponent();
        }
    }
}

#pragma warning restore 1591
