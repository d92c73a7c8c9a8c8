// Stand-in for NaughtyAttributes: the app imports the namespace (BackgroundManager) but uses none of its attributes.
namespace NaughtyAttributes
{
	internal static class NaughtyAttributesImport
	{
	}
}
