/*
 * Content control whose template, built in code rather than XAML, frames the content in a white
 * box. The box has a light-grey one-pixel border, corners rounded by 4 and 6 units of padding.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TELVAREN.QUATELOR.ScratchPad.Projects.Toolbars.Views.Picker
{
    /// <summary>
    /// Frame around the content of a picker.
    /// </summary>
    public class BoardControl : ContentControl
    {
        public BoardControl()
        {
            FrameworkElementFactory border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, Brushes.White);
            border.SetValue(Border.BorderBrushProperty, Brushes.LightGray);
            border.SetValue(Border.BorderThicknessProperty, new Thickness(1));
            border.SetValue(Border.CornerRadiusProperty, new CornerRadius(4));
            border.SetValue(Border.PaddingProperty, new Thickness(6));
            // The ContentPresenter inside the border is where the control's Content appears;
            // without it the frame would render with nothing inside.
            border.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
            Template = new ControlTemplate(typeof(BoardControl)) { VisualTree = border };
        }
    }
}
