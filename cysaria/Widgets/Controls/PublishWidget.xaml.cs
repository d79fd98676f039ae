/*
 * Exposes a checkbox's state as a boolean property and binds the control to itself.
 */
using TELVAREN.Web.Flow.ViewModels;
using System.Windows.Controls;

namespace TELVAREN.QUATELOR.ScratchPad.Widgets.Controls
{
	/// <summary>
	/// Interaction logic for PublishWidget.xaml
	/// </summary>
	public partial class PublishWidget : UserControl
	{
		public bool IsPublished
		{
			get
			{
				// Needs the checkbox to hold true or false; a null (indeterminate) state makes
				// .Value throw.
				return this.IsPublishedCheckBox.IsChecked.Value;
			}
			set
			{
				this.IsPublishedCheckBox.IsChecked = value;
			}
		}

		public PublishWidget()
		{
			this.InitializeComponent();
			// Setting DataContext to this lets the XAML bindings resolve against this control's
			// own properties.
			this.DataContext = this;
		}
	}
}
