/*
 * Delegate signature for handlers that receive a sender and MediaFolderSelectedEventArgs.
 */
namespace TELVAREN.LMS {

    public delegate void MediaFolderSelectedEventHandler(object sender, MediaFolderSelectedEventArgs args);

}
