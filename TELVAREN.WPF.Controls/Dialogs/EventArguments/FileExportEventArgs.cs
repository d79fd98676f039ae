using System;
using TELVAREN.Utils.IO;

namespace TELVAREN.WPF.Controls.Dialogs.EventArguments
{
    public delegate void FileTypeExportEventHandler(object sender, FileExportEventArgs args);

    public class FileExportEventArgs : EventArgs
    {
        public FileTypes FileType { get; set; }

        public string FileName { get; set; }

        /// <summary>
        /// Both values are stored as given. A null or empty name is passed on unchanged.
        /// </summary>
        public FileExportEventArgs(FileTypes fileType, string fileName)
        {
            FileType = fileType;
            FileName = fileName;
        }
    }
}
