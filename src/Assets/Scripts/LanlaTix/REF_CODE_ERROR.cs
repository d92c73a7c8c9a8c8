/*
 * Six named error cases, from a wrong code to a connection error.
 */
namespace LanlaTix
{
	public enum REF_CODE_ERROR
	{
		WRONG,
		ALREADY_USED,
		REFER_HIMSELF,
		BLANK,
		ERROR,
		CONNECTION_ERROR
	}
}
