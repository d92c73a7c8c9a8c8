// Stand-in for UnityEngine.SceneManagement: the app runs one scene that is never swapped.
namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		// Nothing to load (single-scene app): the operation is complete when returned.
		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			AsyncOperation op = new AsyncOperation();
			op.done = true;
			return op;
		}
	}
}
