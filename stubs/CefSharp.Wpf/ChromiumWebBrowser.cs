// Stand-in for CefSharp.Wpf (the Chromium browser control), which cannot be had here.
// It keeps the address and the registered script objects and shows the page through the
// framework's own System.Windows.Controls.WebBrowser.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace CefSharp
{
    public static class CefSharpSettings
    {
        public static bool LegacyJavascriptBindingEnabled { get; set; }
    }
}

namespace CefSharp.Wpf
{
    public class ChromiumWebBrowser : ContentControl
    {
        public static readonly DependencyProperty AddressProperty = DependencyProperty.Register(
            "Address", typeof(string), typeof(ChromiumWebBrowser), new PropertyMetadata(null, OnAddressChanged));

        private readonly WebBrowser browser = new WebBrowser();
        private readonly Dictionary<string, object> jsObjects = new Dictionary<string, object>();

        public ChromiumWebBrowser()
        {
            Content = browser;
        }

        public string Address
        {
            get { return (string)GetValue(AddressProperty); }
            set { SetValue(AddressProperty, value); }
        }

        public void RegisterJsObject(string name, object objectToBind)
        {
            jsObjects[name] = objectToBind;
        }

        private static void OnAddressChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            string address = e.NewValue as string;
            if (!string.IsNullOrEmpty(address))
            {
                ((ChromiumWebBrowser)d).browser.Navigate(address);
            }
        }
    }
}
