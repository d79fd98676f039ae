/*
 * Code-behind for a right whiteboard border piece; IsTransformAllowed always reads false and
 * ignores writes.
 */
using System.Windows.Controls;
using System.Windows;
using TELVAREN.WPF.Controls.Interfaces;

namespace TELVAREN.WPF.Controls.Images
{
	public partial class WhiteboardBorderRight : UserControl, ICanIgnoreTransform
	{
		public WhiteboardBorderRight()
		{
			this.InitializeComponent();
		}
		public bool IsTransformAllowed { get { return false; } set { } }
	}
}
