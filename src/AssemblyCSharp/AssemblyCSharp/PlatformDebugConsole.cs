using UnityEngine;
public class PlatformDebugConsole : MonoBehaviour
{
	// Debug switch
    static bool _showDebug = false;

    // True to only show the logs that are passed in with the testing paramater set to true
    static bool _showOnlyTestLogs = false;

	/// <summary>
	/// Logs only when _showDebug is on; with _showOnlyTestLogs also on, any message not passed with
	/// testing=true is dropped.
	/// </summary>
	public static void Print(string message, bool testing=false)
	{
		if (_showDebug) 
		{ 
            if (_showOnlyTestLogs == true)
            {
                if (testing == true)
                {
                    Debug.Log(message);
                }
            }
            else
            {
                Debug.Log(message);
            }
		}
	}

}
