/*
 * Lazily creates one shared instance whose properties each read the matching static XRSettings
 * property, so callers can pass an instance around instead of using the static class.
 */
using UnityEngine;
using UnityEngine.XR;

namespace Vuplex.WebView.Internal {

    /// <summary>
    /// Access to UnityEngine.XR.XRSettings that's safe when XR is disabled in Unity 2017.x.
    /// </summary>
    public class XRSettingsWrapper {

        /// <summary>
        /// Created on the first read of Instance and kept for the rest of the run.
        /// </summary>
        private static XRSettingsWrapper _instance;

        /// <value>Instance.</value>
        public static XRSettingsWrapper Instance {
            get {
                if (_instance == null) {
                    _instance = new XRSettingsWrapper();
                }
                return _instance;
            }
        }

        /// <summary><see cref="XRSettings.enabled"/></summary>
        public bool enabled {
            get {
                // Read live on each access; none of these properties cache a value.
                return XRSettings.enabled;
            }
        }

        /// <summary><see cref="XRSettings.eyeTextureDesc"/></summary>
        public RenderTextureDescriptor eyeTextureDesc {
            get {
                return XRSettings.eyeTextureDesc;
            }
        }

        /// <summary><see cref="XRSettings.loadedDeviceName"/></summary>
        public string loadedDeviceName {
            get {
                return XRSettings.loadedDeviceName;
            }
        }

        /// <summary><see cref="XRSettings.supportedDevices"/></summary>
        public string[] supportedDevices {
            get {
                return XRSettings.supportedDevices;
            }
        }
    }
}
