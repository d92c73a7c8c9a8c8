// Stand-in for NeoFlow (an outside library of unknown vendor): the app imports the namespace (PaymentManager, which is empty) but uses none of it.
namespace NeoFlow
{
	internal static class NeoFlowImport
	{
	}
}
