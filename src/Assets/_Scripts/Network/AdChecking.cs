/*
 * Holds a single ad type name; AdShowList keeps lists of these.
 */
namespace LanlaTix
{
	public class AdChecking
	{
		public string typeName;
	}
}
