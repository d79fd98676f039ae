/*
 * Code-behind for a top-right whiteboard border piece whose IsTransformAllowed always reads false
 * and ignores writes.
 */
using System.Windows.Controls;
using System.Windows;
using TELVAREN.WPF.Controls.Interfaces;

namespace TELVAREN.WPF.Controls.Images
{
	public partial class WhiteboardBorderTopRightCorner : UserControl, ICanIgnoreTransform
	{
		public WhiteboardBorderTopRightCorner()
		{
			this.InitializeComponent();
		}

		public bool IsTransformAllowed { get { return false; } set { } }
	}
}
