/*
 * Delegate signature for handlers that receive a sender and FileMovedEventArgs.
 */
namespace TELVAREN.LMS.Logic {

    public delegate void FileMovedEventHandler(object sender, FileMovedEventArgs args);

}
