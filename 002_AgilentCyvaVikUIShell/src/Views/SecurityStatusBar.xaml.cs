/*
 * Status-bar control whose markup holds a single TextBlock, SecurityText, which is internal to
 * this assembly.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Agilent.CyvaVik.UI.Shell.Views
{
	public partial class SecurityStatusBar : UserControl
	{
		public SecurityStatusBar()
		{
			// Loads the markup; SecurityText is null until this call returns.
			InitializeComponent();
		}
	}
}
