/*
 * Window whose markup adds no content, so constructing it only applies the default WPF window
 * settings.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Agilent.CyvaVik.UI.Shell.Views
{
	public partial class ProgressBarWindow : Window
	{
		public ProgressBarWindow()
		{
			InitializeComponent();
		}
	}
}
