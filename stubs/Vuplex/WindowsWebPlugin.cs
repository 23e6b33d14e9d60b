// Stand-in for the web view's Windows plugin: one instance, nothing behind it.
namespace Vuplex.WebView
{
    public class WindowsWebPlugin
    {
        public static WindowsWebPlugin Instance { get; } = new WindowsWebPlugin();

        private WindowsWebPlugin()
        {
        }
    }
}
