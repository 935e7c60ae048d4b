using UnityEngine;

namespace Managers
{
    /// <summary>
    /// Abstract class for all managers.
    /// </summary>
    public abstract class Manager : MonoBehaviour
    {
        /// <summary>
        /// Initialize this manager.
        /// </summary>
        public abstract void Initialize();
    }
}
