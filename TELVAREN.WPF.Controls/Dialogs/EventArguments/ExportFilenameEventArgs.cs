using System;

namespace TELVAREN.WPF.Controls.Dialogs.EventArguments
{
    public delegate void ExportFilenameEventHandler(object sender, ExportFilenameEventArgs args);

    public class ExportFilenameEventArgs : EventArgs
    {
        /// <summary>
        /// The setter is public, so handlers may replace the name after construction.
        /// </summary>
        public string FileName { get; set; }

        public ExportFilenameEventArgs(string fileName)
        {
            FileName = fileName;
        }
    }
}
