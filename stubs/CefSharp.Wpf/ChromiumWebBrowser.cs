// Stand-in for CefSharp.Wpf.ChromiumWebBrowser: no page is loaded; the control shows the address it was given.
using System;
using System.Windows;
using System.Windows.Controls;
using CefSharp.Enums;

namespace CefSharp.Wpf
{
    public class ChromiumWebBrowser : ContentControl, IWebBrowser
    {
        public static readonly DependencyProperty AddressProperty = DependencyProperty.Register(
            "Address", typeof(string), typeof(ChromiumWebBrowser),
            new PropertyMetadata(null, (d, e) => ((ChromiumWebBrowser)d).Content = "Browser not available: " + e.NewValue));

        private readonly NullBrowser browser = new NullBrowser();

        public ChromiumWebBrowser()
        {
            BrowserSettings = new BrowserSettings();
        }

        public string Address
        {
            get { return (string)GetValue(AddressProperty); }
            set { SetValue(AddressProperty, value); }
        }

        public IBrowserSettings BrowserSettings { get; set; }
        public bool IsDisposed { get; private set; }
        public bool IsLoading { get; private set; }
        public ILifeSpanHandler LifeSpanHandler { get; set; }
        public IJsDialogHandler JsDialogHandler { get; set; }
        public IRenderProcessMessageHandler RenderProcessMessageHandler { get; set; }

        /// <summary>
        /// None of these events is ever raised here, unlike CefSharp, which raises them as pages
        /// load, change state or fail.
        /// </summary>
        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;
        public event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;
        public event EventHandler<LoadErrorEventArgs> LoadError;
        public event EventHandler<VirtualKeyboardRequestedEventArgs> VirtualKeyboardRequested;

        public void Load(string url)
        {
            Address = url;
        }

        public void Reload(bool ignoreCache)
        {
        }

        public IBrowser GetBrowser()
        {
            return browser;
        }

        public void Dispose()
        {
            IsDisposed = true;
        }

        /// <summary>
        /// Every call on this browser, host and frame does nothing, so clicks, wheel events and
        /// scripts reach no page. CefSharp forwards them to the rendered page.
        /// </summary>
        private class NullBrowser : IBrowser, IBrowserHost, IFrame
        {
            public IFrame MainFrame { get { return this; } }
            public IBrowserHost GetHost() { return this; }
            public void SendMouseClickEvent(int x, int y, MouseButtonType mouseButtonType, bool mouseUp, int clickCount, CefEventFlags modifiers) { }
            public void SendMouseWheelEvent(int x, int y, int deltaX, int deltaY, CefEventFlags modifiers) { }
            public void ExecuteJavaScriptAsync(string code, string scriptUrl = "about:blank", int startLine = 1) { }
        }
    }

    public class VirtualKeyboardRequestedEventArgs : EventArgs
    {
        public VirtualKeyboardRequestedEventArgs(TextInputMode textInputMode)
        {
            TextInputMode = textInputMode;
        }

        public TextInputMode TextInputMode { get; private set; }
    }
}

namespace CefSharp.Wpf.Internals
{
    internal static class WpfExtensions
    {
    }
}
