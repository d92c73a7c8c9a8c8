/*
 * Chooses one ad by weighted random pick from a server-supplied list, saves its media file to
 * local storage and asks the native layer to play it once the player sits idle on the main
 * game-selection screen. SetAdListData parses an "id,priority|id,priority" list and subscribes to
 * NetworkCommunication's ad callback. Update then requests ad details once player data is set, and
 * OnAdDataReceived fills _adsDataList in the same order as _adsIDList. LoadAd picks an index and
 * starts a download coroutine that ends in LoadTalnetroAdScene. On resume, RemoveAd lowers the
 * viewed ad's priority by one and saves the list to PlayerPrefs, so that ad weighs less in later
 * sessions.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using System.IO;
using LanlaTix;
using Newtonsoft.Json;
using UnityEngine.Analytics;


public class TalnetroAdsManager : MonoBehaviour {

	private bool _haveAdIds = false;
	private bool _haveContent = false;
	private bool _shownAd = false;
	private bool _receivedAdData = false;
	private bool _loadingAd = false;
	private bool _alreadyLoadedAd = false;
	private bool _showingAd = false;
	private bool _waitingForPlayerData = false;
	private bool _askedNativeDeviceToPlay = false;
	/// <summary>
	/// Local path of the fetched media, set by the download coroutines; LoadTalnetroAdScene reads
	/// its extension to decide whether to play.
	/// </summary>
	private string _filePath = string.Empty;
	/// <summary>
	/// Stays -1 until ChooseAdIndex picks an ad; it indexes all three lists below at once.
	/// </summary>
	private int _currentAdIndex = -1;
	/// <summary>
	/// _adsIDList, _adsPriorityList and _adsDataList are parallel lists sharing one index;
	/// _adsDataList holds null for IDs the server sent no details for.
	/// </summary>
	private	List<int> _adsIDList = new List<int>();
	private	List<float> _adsPriorityList = new List<float>();
	private List<TalnetroAdData> _adsDataList = new List<TalnetroAdData>();
	private static TalnetroAdsManager _instance;

	/// <summary>
	/// Lazy singleton: reuses a scene instance if one exists, otherwise creates a GameObject
	/// carrying this component.
	/// </summary>
	public static TalnetroAdsManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(TalnetroAdsManager)) as TalnetroAdsManager;
				if( _instance == null )
				{
					_instance = new GameObject("TalnetroAdsManager").AddComponent<TalnetroAdsManager>();				
				}
			}
			return _instance;
		}
	}	

	/// <summary>
	/// Resets the flags and lists, and keeps the object across scene loads so the running
	/// coroutines and the flags survive scene changes.
	/// </summary>
	void Awake() 
	{
		_haveAdIds = false;
		_receivedAdData = false;
		_haveContent = false;
		_showingAd = false;
		_filePath = string.Empty;
		_currentAdIndex = -1;
		_adsDataList.Clear();
		_adsIDList.Clear();
		_adsPriorityList.Clear();

		DontDestroyOnLoad(this.gameObject);
	}

	/// <summary>
	/// Resuming after native video playback ends the ad; RemoveAd records a view only while
	/// _showingAd is set, otherwise it just hides the foreground.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		if( !pause )
		{
			RemoveAd();
		}
	}

	// adlist,priority|adlist,priority|
	public void SetAdListData( string data )
	{
		// Null, empty or comma-less input is ignored, and the _haveAdIds guard lets only the first
		// usable list count in a run.
		if( data == null || data == string.Empty || data.IndexOf(',') == -1 )
		{
			return;
		}

		if( _haveAdIds )
		{
			//do not reset
			return;
		}

		// "waddblist" keeps the last server list and "wadcurlist" the working copy whose
		// priorities drop as ads are viewed. If the server resends "5,3|7,1" after ad 5 was
		// viewed, "wadcurlist" stays "5,2|7,1"; a different list replaces it.
		if(PlayerPrefs.GetString("waddblist", string.Empty) != data )
		{
			PlayerPrefs.SetString("wadcurlist", data);
		}
		
		PlayerPrefs.SetString("waddblist", data);
		string dataToBeUsed = PlayerPrefs.GetString("wadcurlist", data);

		PlatformDebugConsole.Print("###### dataToBeUsed " + dataToBeUsed);

		string[] adIdPriorityArray = dataToBeUsed.Split('|');
		if( adIdPriorityArray.Length > 0 )
		{
			for(int i = 0; i < adIdPriorityArray.Length; i ++)
			{
				string[] dataArray = adIdPriorityArray[i].Split(',');
				// Pieces without a comma, such as the empty piece after a trailing "|", are
				// skipped; a non-numeric part makes int.Parse or float.Parse throw.
				if( dataArray.Length > 1 )
				{
					_adsIDList.Add(int.Parse(dataArray[0]));
					_adsPriorityList.Add(float.Parse(dataArray[1]));
				}
			}
		}

		if(_adsIDList.Count > 0)
		{
			_haveAdIds = true;
			string adIdStringList = GetAdIdsStringList();

			if( adIdStringList != string.Empty )
			{
				// The request itself waits for Update, which sends it once
				// Constants.PLAYER_DATA_SET is true.
				NetworkCommunication.OnGetTalnetroAds += OnAdDataReceived;
				_waitingForPlayerData = true;
			}
		}
	}

	void Update()
	{	
		// Clearing _waitingForPlayerData first means the request is sent only once.
		if( _haveAdIds && !_receivedAdData && _waitingForPlayerData && Constants.PLAYER_DATA_SET )
		{
			_waitingForPlayerData = false;
			NetworkCommunication.Instance.GetTalnetroAdsInfo();
		}

		// Until playback has been requested, these checks run every frame: the first retries
		// loading, the second retries showing an ad that is already loaded but was blocked by
		// CanShowAd.
		if( !_askedNativeDeviceToPlay )
		{
			if( _receivedAdData && !_shownAd && !_loadingAd && !_alreadyLoadedAd && !_showingAd )
			{
				LoadAd();
			}

			if( _alreadyLoadedAd && !_showingAd && !_shownAd )
			{
				LoadTalnetroAdScene();
			}
		}
	}

	/// <summary>
	/// Joins the IDs that have a priority with commas, e.g. IDs [5,7] give "5,7"; here it serves
	/// only as a check for emptiness.
	/// </summary>
	public string GetAdIdsStringList()
	{
		string adIdsString = string.Empty;
		if( _adsIDList.Count > 0 )
		{
			for(int i = 0; i < _adsIDList.Count; i ++)
			{
				if( _adsPriorityList.Count > i )
				{
					if( adIdsString == string.Empty )
					{
						adIdsString = adIdsString + _adsIDList[i] + string.Empty;
					}else{
						adIdsString = adIdsString + "," + _adsIDList[i];
					}
				}
			}
		}
		return adIdsString;
	}

	/// <summary>
	/// Rebuilds the list in the format SetAdListData reads, e.g. IDs [5,7] with priorities [2,1]
	/// give "5,2|7,1"; entries with null ad data are still written.
	/// </summary>
	string GetCurrAdIdPriorityString()
	{
		string adIdsPriorityString = string.Empty;
		if( _adsDataList.Count > 0 )
		{
			for(int i = 0; i < _adsDataList.Count; i ++)
			{
				if( _adsIDList.Count > i && _adsPriorityList.Count > i )
				{
					if( adIdsPriorityString == string.Empty )
					{
						adIdsPriorityString= adIdsPriorityString + _adsIDList[i] + ",";
						adIdsPriorityString= adIdsPriorityString + _adsPriorityList[i] + string.Empty;
						
					}else{
						adIdsPriorityString= adIdsPriorityString + "|";
						adIdsPriorityString= adIdsPriorityString + _adsIDList[i] + ",";
						adIdsPriorityString= adIdsPriorityString + _adsPriorityList[i] + string.Empty;
					}
				}
			}
		}
		return adIdsPriorityString;
	}

	public void OnAdDataReceived(string data)
	{
		PlatformDebugConsole.Print("OnAdDataReceived data " + data);

		if( data != string.Empty )
		{
			List<TalnetroAdData> adDataList = JsonConvert.DeserializeObject<List<TalnetroAdData>>(data);

			if( adDataList.Count > 0 )
			{
				// One null slot per ID lets each server entry go to the index of its ID regardless
				// of response order; entries with unknown IDs are dropped.
				_adsDataList.AddRange(new TalnetroAdData[_adsIDList.Count]);
				for(int i = 0; i < adDataList.Count; i ++)
				{
					int index = _adsIDList.IndexOf(adDataList[i].adId);
					if(  index != -1 && _adsIDList.Count > index )
					{
						TalnetroAdData adData = new TalnetroAdData( _adsIDList[index], adDataList[i].adLink, adDataList[i].iOSID, adDataList[i].androidID, _adsPriorityList[index], adDataList[i].name );
						_adsDataList[index] = adData;
					}
				}
			}			
		}
		// Set even for empty or unmatched data, so Update stops waiting; LoadAd then finds no ad
		// to pick and returns.
		_receivedAdData = true;

		LoadAd();
	}

	/// <summary>
	/// Roulette pick over positive priorities. With [3,0,2], the total is 5 and the target is
	/// random in 0..5: a target of 2.5 returns 0, and 4 returns 2 once the running sum reaches 5.
	/// With a total of 1 or less the target is fixed at 1.
	/// </summary>
	int ChooseAdIndex()
	{
		float totalWeight = GetTotalPriortyWeight();
		float weight = 0;
		float priorityWeight = 0;

		if( totalWeight > 1 )
		{
			weight = UnityEngine.Random.Range(0, totalWeight);
		}else{
			weight = 1;
		}

		if( _adsPriorityList.Count > 0 )
		{
			for(int i = 0; i < _adsPriorityList.Count; i ++)
			{
				if( _adsPriorityList[i] <= 0 || _adsDataList[i] == null )
				{
					continue;
				}

				priorityWeight += _adsPriorityList[i];
				if( priorityWeight >= weight )
				{
					return i;
				}

			}
		}
		return -1;
	}

	public void LoadAd()
	{
		if( !_haveAdIds )
		{
			return;
		}

		if( _loadingAd )
		{
			return;
		}

		if( _shownAd || !_receivedAdData )
		{
			return;
		}

		if( _adsDataList.Count <= 0 )
		{
			return;
		}
		
		// The chosen index is kept, so later calls retry the same ad rather than picking again.
		if( _currentAdIndex == -1 )
		{
			_currentAdIndex = ChooseAdIndex();
		}

		if( _currentAdIndex == -1 )
		{
			return;
		}

		if( !_alreadyLoadedAd )
		{
			PlatformDebugConsole.Print("####### ABOUT TO LOAD TALNETRO AD  at " + _currentAdIndex + " with link " + _adsDataList[_currentAdIndex].adLink);
			_loadingAd = true;
			// The file name is the last path segment of the link, and its extension picks the
			// downloader.
			string[] fileLinkArray = _adsDataList[_currentAdIndex].adLink.Split('/');
			
			if( fileLinkArray.Length > 0 )
			{
				string filename = fileLinkArray[fileLinkArray.Length-1];
				
				if( filename.Contains(".png") )
				{			
					StartCoroutine(downloadImage(_adsDataList[_currentAdIndex].adLink, filename));
				}
				
				if( filename.Contains(".mp4") )
				{
					StartCoroutine(downloadVideo(_adsDataList[_currentAdIndex].adLink, filename ));
				}
			}
		}
	}
	
	/// <summary>
	/// Caches the image in persistentDataPath under its file name and reuses an existing file
	/// without downloading it; if the download fails, nothing is set and no scene load follows.
	/// </summary>
	IEnumerator downloadImage(string url, string filename) 
	{
		string imgFilePath = Application.persistentDataPath + "/" + filename;
		
		if (!File.Exists(imgFilePath))
		{
			WWW www = new WWW(url);
			yield return www;
			if (www != null && www.isDone && www.error == null)
			{
				FileStream fs = new FileStream(imgFilePath, FileMode.Create);
				fs.Write(www.bytes, 0, www.bytes.Length);
				fs.Close();			
				_haveContent = true;
				_filePath = imgFilePath;
			}
			
		}else{
			_haveContent = true;
			_filePath = imgFilePath;
			yield return null;
		}

		if( _haveContent )
		{
			LoadTalnetroAdScene();
		}
	}

	IEnumerator downloadVideo(string url, string filename) 
	{
		string videoFile = Application.persistentDataPath + "/" + filename;	
		PlatformDebugConsole.Print(" ###### videoFile " + videoFile );

		string videoStorageFilePath = videoFile;
		string cachePath = Application.temporaryCachePath;
		PlatformDebugConsole.Print(" ###### cachePath " + cachePath );

		// Swaps the app-specific segment of the cache path for a shared folder name, and the
		// folder is created if it is missing.
		string finalCachePath = cachePath.Replace("com.winrgames.letsleap", "com.winrgames.shared");
		string videoCacheFilePath = finalCachePath + "/" + filename;
		
		if( !Directory.Exists( finalCachePath ) )
		{
			Directory.CreateDirectory(finalCachePath);	
		}

		bool fileExist = false;
		string videoFilePath = string.Empty;
		
		// The cached copy wins when both files exist; when neither exists, the download is written
		// to the cache path.
		if(File.Exists(videoStorageFilePath))
		{
			fileExist = true;
			videoFilePath = videoStorageFilePath;
		}

		if( videoCacheFilePath != string.Empty )
		{
			if(File.Exists(videoCacheFilePath))
			{
				fileExist = true;
				videoFilePath = videoCacheFilePath;
			}
		}

		if (!fileExist)
		{
			videoFilePath = videoCacheFilePath;
		}

		if(!File.Exists(videoFilePath))
		{
			PlatformDebugConsole.Print(" ###### videoFilePath " + videoFilePath + " does not exist");
			WWW www = new WWW(url);
			yield return www;
			if (www != null && www.isDone && www.error == null)
			{
				FileStream fs = new FileStream(videoFilePath, FileMode.Create);
				fs.Write(www.bytes, 0, www.bytes.Length);
				fs.Close();			
				_haveContent = true;
				_filePath = videoFilePath;
			}
			
		}else{
			PlatformDebugConsole.Print(" ###### videoFilePath " + videoFilePath + " exist");
			_haveContent = true;
			_filePath = videoFilePath;
			yield return null;
		}

		if( _haveContent )
		{
			LoadTalnetroAdScene();
		}
	}

	/// <summary>
	/// Marks the ad as loaded even when it cannot be shown yet, which lets Update call this again
	/// each frame. Only .mp4 content is played here.
	/// </summary>
	void LoadTalnetroAdScene()
	{
		_loadingAd = false;
		_alreadyLoadedAd = true;

		//evaluate if can play now
		if( CanShowAd() )
		{	
			PlatformDebugConsole.Print("##### CanShowAd");

			string[] fileLinkArray = _filePath.Split('/');
			
			if( fileLinkArray.Length > 0 )
			{
				string filename = fileLinkArray[fileLinkArray.Length-1];
				
				if( filename.Contains(".mp4") )
				{
					Debug.Log("PLAYING TALNETRO AD");
					ForegroundManager.Instance.ShowTalnetroAdForeground();
					_showingAd = true;
					NativeManager.Instance.PlayTalnetroVideoAd(_filePath); 
					// Stops Update from driving the flow any further in this run.
					_askedNativeDeviceToPlay = true;
				}
			}
		}
	}

	/// <summary>
	/// Every check must pass: content and player data ready, network reachable, an ad chosen, the
	/// daily and draw screens already viewed, no drawing or announcement, the main scene in
	/// whichever manager applies, and the game-selection panel with no popup.
	/// </summary>
	bool CanShowAd()
	{
		if( _haveContent )
		{
			if(!Constants.PLAYER_DATA_SET)
			{
				return false;
			}

			if( Application.internetReachability == NetworkReachability.NotReachable )
			{
				return false;
			}

			if( _currentAdIndex == -1 || _adsDataList.Count <= 0 )
			{
				return false;
			}

			if( !PlayerProfile.IsDailyViewed || !PlayerProfile.IsDrawViewed || Constants.IS_DRAWING || Constants.IS_ANNOUNCEMENT )
			{
				return false;
			}
			
			if( ( ExclusiveConstants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.currentScene != SCENE.MAIN ) || ( !ExclusiveConstants.SINGLE_GAME_PLATFORM && SceneManager.Instance.currentScene != SCENE.MAIN ) )
			{
				return false;
			}
			
			if( (PanelManager.Instance.type == PANEL.GAME_SELECTION ) && !ForegroundManager.Instance.isPopupShow )
			{
				return true;
			}
		}
		return false;
	}
	
	public void RemoveAd()
	{
		#region TALNETRO ADS ANALYTICS
		if( _showingAd )
		{
			if(_currentAdIndex != -1 && _adsPriorityList.Count > _currentAdIndex )
			{
				// Each view lowers that ad's weight by one, e.g. from 3 to 2.
				_adsPriorityList[_currentAdIndex] --;
			}

			float totalPriorityWeight = GetTotalPriortyWeight();
			// Once no priority is above zero, both keys are cleared. The next SetAdListData then
			// finds "waddblist" different from the server list and restarts from the server's
			// priorities.
			if( totalPriorityWeight <= 0 )
			{
				PlayerPrefs.SetString("wadcurlist", string.Empty);
				PlayerPrefs.SetString("waddblist", string.Empty);
			}else{
				string currTalnetroAdPriorityDataString = GetCurrAdIdPriorityString();
				PlatformDebugConsole.Print("###### SAVING currTalnetroAdPriorityDataString " + currTalnetroAdPriorityDataString);
				PlayerPrefs.SetString("wadcurlist", currTalnetroAdPriorityDataString);
			}

			if( _currentAdIndex != -1 && _adsDataList.Count > _currentAdIndex)
			{
				TalnetroAdData adData = _adsDataList[_currentAdIndex];
				Analytics.CustomEvent( "Talnetro Ad Viewed", new Dictionary<string, object> { { "Name", adData.name } } ); 
			}

			_shownAd = true;
			_showingAd = false;
		}

		// Runs on every resume, whether or not an ad was showing.
		ForegroundManager.Instance.HideTalnetroAdForeground();
		#endregion TALNETRO ADS ANALYTICS
	}

	public void OpenTalnetroAdLink()
	{
		#region TALNETRO ADS ANALYTICS
		if( _currentAdIndex != -1 && _adsDataList.Count > _currentAdIndex)
		{
			TalnetroAdData adData = _adsDataList[_currentAdIndex];
			Analytics.CustomEvent("Talnetro Ad Clicked" , new Dictionary<string, object> { { "Name", adData.name } } ); 
			
			if( adData.adLink != string.Empty )
			{
				// Opens the store page by the ad's iOS ID on iPhone, or its Android ID otherwise.
				AppstoreHandler.Instance.openAppInStore(Application.platform == RuntimePlatform.IPhonePlayer ? adData.iOSID : adData.androidID);
				return;
			}			
		}
		#endregion TALNETRO ADS ANALYTICS
		
		//default redirect call
		OpenAppStore.MoreGames("IOS_APP_ID_PLACEHOLDER", "com.winrgames.letsleap");
	}
	
	/// <summary>
	/// Adds only positive priorities, so [3,-1,2] gives 5.
	/// </summary>
	private float GetTotalPriortyWeight()
	{
		float totalWeight = 0;
		
		if( _adsPriorityList.Count > 0 )
		{
			for(int i = 0; i < _adsPriorityList.Count; i ++)
			{
				if (_adsPriorityList[i] > 0)
				{
					totalWeight = totalWeight + _adsPriorityList[i];
				}
			}
		}
		return totalWeight;
	}
}
