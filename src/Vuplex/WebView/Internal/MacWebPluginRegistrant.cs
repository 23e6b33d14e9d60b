/*
 * Runs an empty static method before the first scene loads.
 */
using UnityEngine;

namespace Vuplex.WebView.Internal {

    internal class MacWebPluginRegistrant
    {
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        static void _registerPlugin()
        {
        }
    }
}
