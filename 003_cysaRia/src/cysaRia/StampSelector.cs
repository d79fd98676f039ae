using System;
using System.IO;
using System.Windows.Controls;
using TELVAREN.WPF.Controls.Dialogs;

namespace TELVAREN.QUATELOR.ScratchPad
{
    /// <summary>
    /// Lists the stamp images beside the program; picking one closes the dialog.
    /// </summary>
    public class StampSelector : UserControl
    {
        private readonly IEmptyDialog Dialog;

        public string SelectedStamp { get; private set; }

        public StampSelector(IEmptyDialog dialog)
        {
            Dialog = dialog;
            ListBox list = new ListBox();
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Stamps");
            if (Directory.Exists(folder))
            {
                foreach (string file in Directory.GetFiles(folder, "*.png"))
                    list.Items.Add(file);
            }
            list.SelectionChanged += (s, e) =>
            {
                SelectedStamp = list.SelectedItem as string;
                Dialog.Close();
            };
            Content = list;
        }
    }
}
