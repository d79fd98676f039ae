/*
 * Attached Margin property for panels. Setting it on a Panel hooks the panel's Loaded event, and
 * when Loaded fires, the stored Thickness is copied onto the Margin of each FrameworkElement child
 * the panel has at that moment.
 */
using System.Windows;
using System.Windows.Controls;

namespace TELVAREN.QUATELOR.ScratchPad.Components
{
	public class MarginSetter
	{
		public static readonly DependencyProperty MarginProperty = DependencyProperty.RegisterAttached("Margin", typeof(Thickness), typeof(MarginSetter), new UIPropertyMetadata(default(Thickness), new PropertyChangedCallback(MarginChangedCallback)));

		public static Thickness GetMargin(DependencyObject obj)
		{
			return (Thickness)obj.GetValue(MarginProperty);
		}

		public static void SetMargin(DependencyObject obj, Thickness value)
		{
			obj.SetValue(MarginProperty, value);
		}

		public static void MarginChangedCallback(object sender, DependencyPropertyChangedEventArgs e)
		{
			Panel panel = sender as Panel;
			if (panel == null)
				return;

			// The value is read back from the panel when Loaded runs, not captured here, so
			// children get the latest value set before load.
			panel.Loaded += new RoutedEventHandler(panel_Loaded);
		}

		static void panel_Loaded(object sender, RoutedEventArgs e)
		{
			Panel panel = sender as Panel;
			
			//Set the margin now,..
			foreach (object o in panel.Children)
			{
				FrameworkElement f = o as FrameworkElement;
				if (f != null)
				{
					f.Margin = GetMargin(panel);
				}
			}
		}
	}
}
