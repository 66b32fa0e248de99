// Stand-in for UnityEngine.SceneManagement.SceneManager (Unity engine): loads the scenes the host registered (Host.RegisterScene).
namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		/// <summary>Loads on the next frame; the operation is done once the new scene is built.</summary>
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
		{
			var op = new AsyncOperation();
			Host.Later(() => { op.progress = 0.9f; Host.LoadScene(sceneBuildIndex); op.Complete(); });
			return op;
		}

		public static void LoadScene(int sceneBuildIndex) => Host.LoadScene(sceneBuildIndex);
	}
}
