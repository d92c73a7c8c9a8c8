// Stand-in for SampleFramework (an outside library of unknown vendor): the app imports the namespace (LLManager) but uses none of it.
namespace SampleFramework
{
	internal static class SampleFrameworkImport
	{
	}
}
