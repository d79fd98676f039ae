using TELVAREN.WPF.Controls;

using System;
using System.Windows;



namespace TELVAREN.QUATELOR.ScratchPad.Widgets.Tools
{
    /// <summary>
    /// Interaction logic for CalculatorTool.xaml
    /// </summary>
    public partial class CalculatorTool : ClosableControl
    {
        //Provide a method to uncheck this tool
        public event EventHandler UnCheckEvent;
        public CalculatorTool()
        {
            InitializeComponent();
        }
        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
            // Raised after Close, with null event args, so the owner can uncheck its matching
            // toggle.
            UnCheckEvent?.Invoke(this,null);
        }
    }
}
