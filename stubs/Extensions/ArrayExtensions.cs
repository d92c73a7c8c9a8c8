// Stand-in for the "Extensions" helper library (namespace Extensions): the extension members the app calls.
namespace Extensions
{
	public static class ArrayExtensions
	{
		// A random element, drawn with the engine's Random.
		public static T Random<T>(this T[] array)
		{
			return array[UnityEngine.Random.Range(0, array.Length)];
		}
	}
}
