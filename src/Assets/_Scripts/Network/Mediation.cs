/*
 * Declares an empty class in LanlaTix that holds no data.
 */
namespace LanlaTix
{
	public class Mediation
	{
	}
}
