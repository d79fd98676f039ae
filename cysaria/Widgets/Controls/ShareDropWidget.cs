using System.Windows;
using System.Windows.Controls;

using log4net;

using TELVAREN.WPF.Controls.Interfaces;

namespace TELVAREN.QUATELOR.ScratchPad.Widgets.Controls
{
	/// <summary>
	/// Provide the widget to share content
	/// </summary>
	public class ShareDropWidget : ShareWidget, INotDeleteable, ICanIgnoreTransform
	{
		#region Widget Implementation

		/// <summary>
		/// Gets or sets transform flag that
		/// share widget isn't allowed to be
		/// transformed
		/// </summary>
		public bool IsTransformAllowed 
		{
			get
			{
				// This always returns false and writes are discarded, so the share widget is never
				// transformed.
				return false;
			}
			set { }
		}
		#endregion


		#region Properties

		/// <summary>
		/// Variables
		/// </summary>
		private delegate void SimpleDelegate();

		protected static readonly ILog log = 
			LogManager.GetLogger(typeof (ShareDropWidget));

		#endregion


		#region Routed events

		// Create a custom routed event by first registering a RoutedEventID
// This event uses the bubbling routing strategy
public static readonly RoutedEvent ClickEvent = System.Windows.EventManager.RegisterRoutedEvent(
    "Click", RoutingStrategy.Bubble, typeof(System.Windows.RoutedEventHandler),
    typeof (ShareDropWidget));

// Provide CLR accessors for the event
public event System.Windows.RoutedEventHandler Click
{
    add { AddHandler(ClickEvent, value); }
    remove { RemoveHandler(ClickEvent, value); }
}

// This method raises the Click event
private void RaiseClickEvent()
{
    RoutedEventArgs newEventArgs = new RoutedEventArgs(ShareDropWidget.ClickEvent);
    RaiseEvent(newEventArgs);
}

		#endregion


		#region Control events

		/// <summary>
		/// Flag to determine whether the user just clicked the widget
		/// </summary>
		bool IsClicked;
		
		/// <summary>
		/// This method raises the click event
		/// </summary>
		void OnClick()
		{
			RaiseClickEvent();
		}

		#endregion


		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>
		public ShareDropWidget()
		{
			// A single press arms IsClicked and the following release raises Click, with no other
			// condition.
			InitializeComponent();
			
			this.PreviewMouseLeftButtonUp +=
				(sender, args) =>
				{
					if (IsClicked)
					{
						this.OnClick();
						IsClicked = false;
					}
				};

			PreviewMouseLeftButtonDown +=
				(sender, args) =>
				{
					// The second press of a double click is handled without re-arming the flag, so
					// a double click raises one Click.
					if (args.ClickCount >= 2)
					{
						args.Handled = true;
						return;
					}
					IsClicked = true;
				};
		}
		#endregion

		#region Functions


        public void InitializeWidget()
        {
            // This is a direct cast: a resource under this key that is not a DataTemplate throws
            // InvalidCastException, while a missing key leaves the template null.
            ThumbImage.ContentTemplate = (DataTemplate)Application.Current.Resources["ShareIconTemplate"];
        }


		#endregion
	}
}
