// Engine stand-in: UnityEngine.SceneManagement.SceneManager (single-scene loads from Assets/Scenes).
using System.Linq;

namespace UnityEngine.SceneManagement {
    public static class SceneManager {
        /// <summary>Destroys every scene root not kept by DontDestroyOnLoad (OnDisable/OnDestroy run),
        /// then builds Assets/Scenes/&lt;sceneName&gt;.txt as live objects.</summary>
        public static void LoadScene(string sceneName) {
            foreach (GameObject go in EngineLoop.roots.ToList()) {
                if (!go.m_DontDestroy) EngineLoop.DestroyNow(go);
            }
            ViewLoader.LoadScene(sceneName);
        }
    }
}
