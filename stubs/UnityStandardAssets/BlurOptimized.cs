// Stand-in for Unity Standard Assets image effects (UnityStandardAssets.ImageEffects.BlurOptimized): the blur settings of a camera; nothing is drawn.
namespace UnityStandardAssets.ImageEffects
{
	public class BlurOptimized : UnityEngine.MonoBehaviour
	{
		public int Downsample;
		public float BlurSize;
		public int BlurIterations;
	}
}
