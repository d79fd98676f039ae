/*
 * Delegate signature for handlers that receive a sender and LMSMediaSelectedEventArgs.
 */
namespace TELVAREN.LMS {

    public delegate void LMSMediaSelectedEventHandler(object sender, LMSMediaSelectedEventArgs args);

}
