/*
 * Code-behind whose constructor only loads the XAML-defined content; it holds no logic of its own.
 */
using TELVAREN.Web.Flow.ViewModels;
using System.Windows.Controls;

namespace TELVAREN.QUATELOR.ScratchPad.Widgets.Controls
{
    /// <summary>
    /// Interaction logic for GoLiveWidget.xaml
    /// </summary>
    public partial class GoLiveWidget : UserControl
    {
        public GoLiveWidget()
        {
            InitializeComponent();
        }
    }
}
