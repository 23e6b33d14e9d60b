using UnityEngine;

namespace Vuplex.WebView.Internal
{
    /// <summary>
    /// Registers WindowsWebPlugin before Awake() is called on the scene's first object.
    /// </summary>
    internal class WindowsWebPluginRegistrant
    {
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        static void _registerPlugin()
        {
            // Registering here, before any Awake(), lets scene objects already find the Windows
            // plugin in the factory.
            WebPluginFactory.RegisterWindowsPlugin(WindowsWebPlugin.Instance);
        }
    }
}
