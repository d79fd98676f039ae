/*
 * Button subclass that only loads its XAML-defined look and content.
 */
using System.Media;
using System.Windows.Controls;

namespace TELVAREN.WPF.Controls.Buttons
{
    public partial class KButton : Button
    {
        public KButton()
        {
            InitializeComponent();
        }
    }
}
