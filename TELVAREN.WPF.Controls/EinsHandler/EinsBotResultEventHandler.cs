/*
 * Signature of handlers that receive an EinsBotResultArgs result.
 */
namespace TELVAREN.WPF.Controls.EinsHandler
{
    public delegate void EinsBotResultEventHandler(object sender, EinsBotResultArgs args);
}
