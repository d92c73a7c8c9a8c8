/*
 * Three quality levels, LOW to HIGH, numbered 0 to 2 by default.
 */
namespace TALNETRO
{
	public enum QualitySetting
	{
		LOW,
		MEDIUM,
		HIGH
	}
}
