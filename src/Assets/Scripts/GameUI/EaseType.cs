/*
 * The curve choice for Utilities.Ease: In gives t², Out gives t(2−t).
 */
namespace TALNETRO
{
	public enum EaseType
	{
		In,
		Out
	}
}
