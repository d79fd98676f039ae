namespace TELVAREN.WPF.Controls.Dialogs
{
    /// <summary>
    /// Signature for line-style selection handlers; the chosen style travels in args.
    /// </summary>
    public delegate void LineStyleSelectedEventHandler(object sender, LineStyleSelectedEventArgs args);
}
