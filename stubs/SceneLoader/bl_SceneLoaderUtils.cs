// Stand-in for the scene loader asset's bl_SceneLoaderUtils and bl_SceneLoader: loads a scene by
// name through SceneManager (so sceneLoaded fires). No loading screen is shown.
using UnityEngine.SceneManagement;

public static class bl_SceneLoaderUtils
{
	static readonly bl_SceneLoader loader = new bl_SceneLoader();

	public static bl_SceneLoader GetLoader
	{
		get { return loader; }
	}
}

public class bl_SceneLoader
{
	public void LoadLevel(string level)
	{
		SceneManager.LoadScene(level);
	}
}
