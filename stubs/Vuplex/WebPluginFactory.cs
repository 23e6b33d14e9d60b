// Stand-in for the web view plugin factory: registering is accepted; no web view is ever made.
namespace Vuplex.WebView
{
    public static class WebPluginFactory
    {
        public static void RegisterWindowsPlugin(WindowsWebPlugin windowsPlugin)
        {
        }
    }
}
