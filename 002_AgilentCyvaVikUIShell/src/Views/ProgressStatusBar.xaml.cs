/*
 * Status-bar control whose markup holds a single ProgressBar, named ProgressBar, which is internal
 * to this assembly.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Agilent.CyvaVik.UI.Shell.Views
{
	public partial class ProgressStatusBar : UserControl
	{
		public ProgressStatusBar()
		{
			InitializeComponent();
		}
	}
}
