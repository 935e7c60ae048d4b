/*
 * Receives the native expansion-file mount callback and forwards the mounted path, with a slash
 * appended, as the new projects folder.
 */
using UnityEngine;

namespace UI
{
    public class ExpansionFilePluginCallbackReceiver : MonoBehaviour 
    {
        /// <summary>
        /// Singleton instance.
        /// </summary>
        private static ExpansionFilePluginCallbackReceiver instance;
        
        /// <summary>
        /// Singleton instance.
        /// </summary>
        public static ExpansionFilePluginCallbackReceiver Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Awake is called when the script instance is being loaded.
        /// </summary>
        private void Awake()
        {
            // The fixed name lets native code address this object by name when it sends the
            // callback.
            gameObject.name = "ExpansionFilePluginCallbackReceiver";
            instance = this;
        }
        
        /// <summary>
        /// Callback from the native VFS plugin for the Expansion file system on Android.
        /// </summary>
        /// <param name="path">Path.</param>
        public void OnMountedOBB(string path)
        {
            // Writes into the loaded configuration directly, so CurrentConfiguration must have
            // been read before the mount callback arrives.
            WebViewConfigurationController.ChangeConfigurationAbsoluteProjectFolderURL(path + "/");
        }
    }

}//ns closed
