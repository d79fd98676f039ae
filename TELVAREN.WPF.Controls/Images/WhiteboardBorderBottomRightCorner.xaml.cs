/*
 * Code-behind for a bottom-right border piece; its constructor only loads the XAML through
 * InitializeComponent.
 */
using System.Windows.Controls;
using System.Windows;
using TELVAREN.WPF.Controls.Interfaces;

namespace TELVAREN.WPF.Controls.Images
{
	public partial class WhiteboardBorderBottomRightCorner : UserControl
	{
		public WhiteboardBorderBottomRightCorner()
		{
			this.InitializeComponent();
		}
	}
}
