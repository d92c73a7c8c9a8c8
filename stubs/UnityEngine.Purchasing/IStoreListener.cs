// Stand-in for Unity IAP (UnityEngine.Purchasing): the app imports the namespace (PaymentManager, which is empty) but calls none of its members; nothing can be bought.
namespace UnityEngine.Purchasing
{
	/// <summary>
	/// Declares none of Unity IAP's callbacks, such as ProcessPurchase.
	/// </summary>
	internal interface IStoreListener
	{
	}
}
