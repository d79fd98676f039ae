/*
 * Carries the moved LMSFile and the LMSFolder it was moved into, for the FileMoved event raised
 * after a drag-and-drop move.
 */
using System;
namespace TELVAREN.LMS.Logic
{
  public class FileMovedEventArgs : EventArgs
  {
    public LMSFile File { get; set; }
    public LMSFolder Folder { get; set; }

    #region Constructors

    public FileMovedEventArgs(LMSFile file, LMSFolder folder)
    {
      File = file;
      Folder = folder;
    }

    #endregion Constructors
  }
}
