using UnityEngine;
using System;

namespace Belranix.SceneLoader
{
    /// <summary>
    /// Sample script class.
    /// When you enter in the trigger zone, will load the scene with SceneLoader sys.
    /// </summary>
    public class bl_TriggerLoad : MonoBehaviour
    {
        #region Public members
        public string SceneName;
        #endregion
        /// <summary>
        /// Any collider entering loads the scene, with no check on what it is; Unity calls this
        /// only if one object has a Rigidbody.
        /// </summary>
        void OnTriggerEnter(Collider other)
        {
            bl_SceneLoaderUtils.GetLoader.LoadLevel(SceneName);
        }
    }
    [System.Serializable]
    public class bl_SceneLoaderInfo
    {
        [Header("References")]
        public Sprite[] Backgrounds;
        [Header("Settings")]
        public string SceneName = "Scene Name";
        public string DisplayName = "Display Name";
        [TextArea(3, 7)]
        public string Description = string.Empty;
    }
}
