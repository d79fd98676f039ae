// Stand-in for CefSharp (Chromium Embedded Framework): no browser engine is shipped, nothing is rendered or run.
using System;

namespace CefSharp
{
    public class CefSettings
    {
    }

    public static class Cef
    {
        /// <summary>
        /// Starts as true here, while in CefSharp it is false until Cef.Initialize succeeds.
        /// </summary>
        public static bool IsInitialized { get; private set; } = true;

        /// <summary>
        /// The settings are ignored and the call always returns true, whereas CefSharp starts its
        /// browser processes with these settings and returns false if that fails.
        /// </summary>
        public static bool Initialize(CefSettings settings)
        {
            IsInitialized = true;
            return true;
        }

        public static void Shutdown()
        {
            IsInitialized = false;
        }
    }

    public enum CefState { Default, Enabled, Disabled }

    [Flags]
    public enum CefEventFlags { None = 0, LeftMouseButton = 16, MiddleMouseButton = 32 }

    public enum MouseButtonType { Left, Middle, Right }

    public enum CefJsDialogType { Alert, Confirm, Prompt }

    public enum WindowOpenDisposition { Unknown, CurrentTab, SingletonTab, NewForegroundTab, NewBackgroundTab, NewPopup, NewWindow, SaveToDisk, OffTheRecord, IgnoreAction }

    public interface IBrowserSettings
    {
        CefState Plugins { get; set; }
    }

    public class BrowserSettings : IBrowserSettings
    {
        public CefState Plugins { get; set; }
    }

    public interface IWebBrowser : IDisposable
    {
        string Address { get; }
        bool IsLoading { get; }
        void Load(string url);
        IBrowser GetBrowser();
    }

    public interface IBrowser
    {
        IFrame MainFrame { get; }
        IBrowserHost GetHost();
    }

    public interface IBrowserHost
    {
        void SendMouseClickEvent(int x, int y, MouseButtonType mouseButtonType, bool mouseUp, int clickCount, CefEventFlags modifiers);
        void SendMouseWheelEvent(int x, int y, int deltaX, int deltaY, CefEventFlags modifiers);
    }

    public interface IFrame
    {
        void ExecuteJavaScriptAsync(string code, string scriptUrl = "about:blank", int startLine = 1);
    }

    public interface IDomNode
    {
    }

    public interface IPopupFeatures
    {
    }

    public interface IWindowInfo
    {
    }

    public interface IJsDialogCallback : IDisposable
    {
        bool IsDisposed { get; }
        void Continue(bool success, string userInput);
        void Continue(bool success);
    }

    public class JavascriptException
    {
        public string Message { get; set; }
    }

    public interface IRenderProcessMessageHandler
    {
        void OnContextCreated(IWebBrowser browserControl, IBrowser browser, IFrame frame);
        void OnContextReleased(IWebBrowser browserControl, IBrowser browser, IFrame frame);
        void OnFocusedNodeChanged(IWebBrowser browserControl, IBrowser browser, IFrame frame, IDomNode node);
        void OnUncaughtException(IWebBrowser browserControl, IBrowser browser, IFrame frame, JavascriptException exception);
    }

    public interface IJsDialogHandler
    {
        bool OnJSDialog(IWebBrowser browserControl, IBrowser browser, string originUrl, CefJsDialogType dialogType, string messageText, string defaultPromptText, IJsDialogCallback callback, ref bool suppressMessage);
        bool OnJSBeforeUnload(IWebBrowser browserControl, IBrowser browser, string message, bool isReload, IJsDialogCallback callback);
        void OnResetDialogState(IWebBrowser browserControl, IBrowser browser);
        void OnDialogClosed(IWebBrowser browserControl, IBrowser browser);
    }

    public interface ILifeSpanHandler
    {
        bool OnBeforePopup(IWebBrowser browserControl, IBrowser browser, IFrame frame, string targetUrl, string targetFrameName, WindowOpenDisposition targetDisposition, bool userGesture, IPopupFeatures popupFeatures, IWindowInfo windowInfo, IBrowserSettings browserSettings, ref bool noJavascriptAccess, out IWebBrowser newBrowser);
        void OnAfterCreated(IWebBrowser browserControl, IBrowser browser);
        bool DoClose(IWebBrowser browserControl, IBrowser browser);
        void OnBeforeClose(IWebBrowser browserControl, IBrowser browser);
    }

    public static class WebBrowserExtensions
    {
        public static IBrowserHost GetBrowserHost(this IWebBrowser browser)
        {
            return browser.GetBrowser()?.GetHost();
        }
    }

    public class FrameLoadEndEventArgs : EventArgs
    {
    }

    public class LoadingStateChangedEventArgs : EventArgs
    {
        public LoadingStateChangedEventArgs(bool isLoading)
        {
            IsLoading = isLoading;
        }

        public bool IsLoading { get; private set; }
    }

    public class LoadErrorEventArgs : EventArgs
    {
        public string FailedUrl { get; set; }
    }
}

namespace CefSharp.Enums
{
    public enum TextInputMode { Default, None }
}
