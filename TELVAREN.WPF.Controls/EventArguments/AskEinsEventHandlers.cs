/*
 * Handler signatures for the AskEins post-pin and error events.
 */
namespace TELVAREN.WPF.Controls.EventArguments
{
    public delegate void AskEinsPostPinEventHandler(object sender, AskEinsPostPinEventArgs args);

    public delegate void AskEinsErrorEventHandler(object sender, AskEinsErrorEventArgs args);
}
