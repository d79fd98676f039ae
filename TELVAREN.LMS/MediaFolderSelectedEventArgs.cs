using System;
using System.Collections.Generic;
using TELVAREN.LMS.Logic;

namespace TELVAREN.LMS
{
    /**
     * <summary> Holds the files and the folder of a selected media folder.
     * </summary>
     */
    public class MediaFolderSelectedEventArgs : EventArgs
    {
        public IList<LMSFile> FileList { get; set; }

        public LMSFolder Folder { get; set; }

        /// <summary>
        /// The list reference is stored as is, so later changes to that list show here.
        /// </summary>
        public MediaFolderSelectedEventArgs(IList<LMSFile> files,LMSFolder folder)
        {
            FileList = files;
            Folder = folder;
        }

    }
}
