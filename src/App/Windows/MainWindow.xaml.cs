/*
 * Main WPF window, centred on screen when it first opens.
 */
using System.Windows;

namespace App.Windows
{
	public sealed partial class MainWindow : Window
	{
		public MainWindow()
		{
			// Set before InitializeComponent, so a start location set in the XAML would override
			// it.
			base.WindowStartupLocation = WindowStartupLocation.CenterScreen;
			InitializeComponent();
		}
	}
}
