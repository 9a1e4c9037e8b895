/*
 * Status-bar control whose markup holds a single TextBlock, Message, which is internal to this
 * assembly.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Agilent.CyvaVik.UI.Shell.Views
{
	public partial class MessageStatusBar : UserControl
	{
		public MessageStatusBar()
		{
			InitializeComponent();
		}
	}
}
