/*
 * Hosts a named embedded browser inside a WindowsFormsHost through an attached string property.
 * Setting the property runs the change callback, which looks the name up with
 * ChromiumFXController.GetWebBrowser and makes the result the host's Child. The Get/Set pair lets
 * XAML set the name on any element.
 */
using System.Windows;
using System.Windows.Forms.Integration;
using Chromium.WebBrowser;
using TelraRio.LyncIntegration.Service;
using TelraRio.LyncIntegration.Core;

namespace TelraRio.LyncIntegration
{
    /// <summary>
    /// ChromiumFX WebBrowser UI Handler
    /// </summary>
    public class ChromiumFXWebBrowserUIHandler
    {
        /// <summary>
        /// Registering with a change callback makes setting the name, for example from XAML, swap
        /// the host's content straight away.
        /// </summary>
        public static readonly DependencyProperty BrowserNameProperty =
            DependencyProperty.RegisterAttached("BrowserName", typeof(string), typeof(ChromiumFXWebBrowserUIHandler),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(BrowserNameProperty_Changed)));

        public static string GetBrowserName(DependencyObject element)
        {
            return (string)element.GetValue(BrowserNameProperty);
        }

        public static void SetBrowserName(DependencyObject element, string value)
        {
            element.SetValue(BrowserNameProperty, value);
        }

        /// <summary>
        /// A name set to null or cleared leaves the host's child unchanged.
        /// </summary>
        private static void BrowserNameProperty_Changed(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            string newValue = e.NewValue as string;
            if (!string.IsNullOrEmpty(newValue))
            {
                ChromiumWebBrowser ins = ChromiumFXController.GetWebBrowser(newValue);
                // A name with no matching browser leaves the current child in place.
                if (ins != null)
                {
                    // On any element other than a WindowsFormsHost the value is stored but nothing
                    // is shown.
                    WindowsFormsHost whost = o as WindowsFormsHost;
                    if (whost != null)
                    {
                        whost.Child = ins;
                    }
                }
            }
        }
    }
}
