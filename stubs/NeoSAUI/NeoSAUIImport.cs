// Stand-in for NeoSAUI (an outside library of unknown vendor): the app imports the namespace (PaymentManager, which is empty) but uses none of it.
namespace NeoSAUI
{
	internal static class NeoSAUIImport
	{
	}
}
