/*
 * WebView subclass with a bindable Uri string and one replaceable string callback, to which
 * InvokeAction forwards data.
 */
using System;
using Xamarin.Forms;

namespace SelmeLio
{
    public class HybridWebView : WebView
    {
        /// <summary>
        /// Holds at most one callback; RegisterAction overwrites it and Cleanup clears it.
        /// </summary>
        Action<string> action;

        public static readonly BindableProperty UriProperty = BindableProperty.Create(
            propertyName: "Uri",
            returnType: typeof(string),
            declaringType: typeof(HybridWebView),
            defaultValue: default(string));

        public string Uri
        {
            get { return (string)GetValue(UriProperty); }
            set { SetValue(UriProperty, value); }
        }

        public void RegisterAction(Action<string> callback)
        {
            action = callback;
        }

        public void Cleanup()
        {
            action = null;
        }

        public void InvokeAction(string data)
        {
            // A null callback or null data is silently ignored.
            if (action == null || data == null)
            {
                return;
            }
            action.Invoke(data);
        }
    }
}
