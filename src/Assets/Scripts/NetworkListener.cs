/// The connection state as the network layer knows it.
public class NetworkListener
{
	private static NetworkListener _instance;

	public static NetworkListener Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new NetworkListener();
			}
			return _instance;
		}
	}

	public bool Connected
	{
		get { return NetworkCommunication.Instance.isOnline; }
	}
}
