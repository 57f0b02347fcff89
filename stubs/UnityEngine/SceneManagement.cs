// Stand-in for the Unity engine's scene manager (UnityEngine.SceneManagement): the active scene's
// root objects, and LoadScene raising sceneLoaded (scene files are not rebuilt).
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		public string name { get; internal set; }

		public GameObject[] GetRootGameObjects()
		{
			return Engine.objects.Where( o => o.transform.parent == null ).ToArray();
		}
	}

	public static class SceneManager
	{
		static Scene active = new Scene() { name = "Main" };

		public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

		public static Scene GetActiveScene() { return active; }

		public static void LoadScene( string sceneName )
		{
			active = new Scene() { name = sceneName };
			if ( sceneLoaded != null ) sceneLoaded( active, LoadSceneMode.Single );
		}

		internal static void Clear()
		{
			sceneLoaded = null;
			active = new Scene() { name = "Main" };
		}
	}
}
