using UnityEngine;

/// Opens an app's page in the device's store.
public class AppstoreHandler : Singleton<AppstoreHandler>
{
	public void openAppInStore(string storeId)
	{
		OpenAppStore.Open(storeId, storeId);
	}
}
