using Evvezo.Acm;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The scenes' objects, built as Unity would build them from the scene files.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// The in-house content helper's object; the Android SDK answers to it by this name.
        /// </summary>
        public static InHouseAcmHelper AddInHouseAcmHelper()
        {
            return EngineHost.AddSceneObject<InHouseAcmHelper>("InHouseAcmHelper");
        }
    }
}
