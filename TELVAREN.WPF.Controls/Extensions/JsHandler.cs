/*
 * CefSharp dialog handler that shows no page dialogs: alerts, confirms and prompts are suppressed,
 * and leave-page prompts are answered as if the user agreed.
 */
using CefSharp;

namespace TELVAREN.WPF.Controls.Extensions
{
    /// <summary>
    /// Silences the JavaScript dialogs (alert, confirm, prompt) of embedded pages
    /// </summary>
    public class JsHandler : IJsDialogHandler
    {
        public bool OnJSDialog(IWebBrowser browserControl, IBrowser browser, string originUrl, CefJsDialogType dialogType, string messageText, string defaultPromptText, IJsDialogCallback callback, ref bool suppressMessage)
        {
            // Setting suppressMessage while returning false makes CEF skip showing the dialog.
            suppressMessage = true;
            return false;
        }

        public bool OnJSBeforeUnload(IWebBrowser browserControl, IBrowser browser, string message, bool isReload, IJsDialogCallback callback)
        {
            // Continuing with true allows the unload at once; returning true tells CEF this
            // handler has dealt with it.
            callback.Continue(true);
            return true;
        }

        public void OnResetDialogState(IWebBrowser browserControl, IBrowser browser)
        {
        }

        public void OnDialogClosed(IWebBrowser browserControl, IBrowser browser)
        {
        }
    }
}
