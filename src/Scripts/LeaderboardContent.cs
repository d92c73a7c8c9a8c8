/*
 * Builds a scrollable leaderboard from a JSON list of scores. LoadItem stores the payload, and
 * RefreshAndUpdateContent parses it, merges the local player's cached high score, reorders the
 * entries by score and rank, and fills pooled row objects. RefreshLayout then sizes the content
 * from the row count. When the list overflows and the player has a row, it scrolls that row into
 * view. The player's row is kept in _currentLeader, which GetBestScore and ResetPosition read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using TALNETRO;

[RequireComponent (typeof(VerticalLayoutGroup))]
public class LeaderboardContent : MonoBehaviour
{
	
	private const float MAX_HEIGHT = 560f;
	public ScrollRect scrollRect;
	public GameObject leaderInfoPrefab;
	public GameObject loader;
	public RectTransform myRectTransform;
	public float itemHeight = 180f;
	public VerticalLayoutGroup layout;
	public static bool IS_FORCE_UPDATE = false;

	/// <summary>
	/// Number of rows placed in the last rebuild; RefreshLayout uses it for the content height.
	/// </summary>
	private int _children;
	/// <summary>
	/// Last payload given to LoadItem, kept so RefreshAndUpdateContent can rebuild without new
	/// data.
	/// </summary>
	private string _data;
	/// <summary>
	/// Row components in display order for the current payload; ClearObject replaces it with an
	/// empty list.
	/// </summary>
	private List<LeaderInfo> _leader;
	/// <summary>
	/// Every row object ever instantiated, reused by index in CreateObject so reloads do not
	/// instantiate again.
	/// </summary>
	public List<GameObject> leaderInfoPools = new List<GameObject>();
	/// <summary>
	/// Row of the local player, found by full-name match; null when the player is not on the board.
	/// </summary>
	private LeaderInfo _currentLeader;

	#region Properties

	public int CountLeader ()
	{
		if (_leader != null) {
			return _leader.Count;
		}
		return 0;
	}

	public long GetBestScore ()
	{
		if (_currentLeader != null) {
			return _currentLeader.score;
		}
		return -1;
	}

	#endregion

	#region Unity5 Events Methods

	void Awake ()
	{
		_children = 0;
		loader.SetActive (false);
	}

	#endregion

	/// <summary>
	/// Each current row runs Cleanup and gets its avatar reset: the user image's parent is hidden
	/// and the default image is shown. Then every pooled object is hidden, so rows beyond the new
	/// count stay invisible.
	/// </summary>
	private void ClearObject ()
	{
		if (_leader != null) {

			for (int i = 0; i < _leader.Count; i++) {

				_leader [i].Cleanup ();

				_leader [i].userImage.transform.parent.gameObject.SetActive (false);
				_leader [i].imageDefault.SetActive (true);
			}

			_leader.Clear ();
			_leader = new List<LeaderInfo> ();


		} else {
			_leader = new List<LeaderInfo> ();
		}

		_children = 0;
		for (int i = 0; i < leaderInfoPools.Count; i++) {
			leaderInfoPools [i].SetActive (false);
		}
	}

	/// <summary>
	/// Scrolls to the player's row only while the list is scrollable; otherwise it snaps back to
	/// the top.
	/// </summary>
	public void ResetPosition(){
		if(_currentLeader!=null){
			if(scrollRect.vertical){
				CheckLeaderPosition ();
			}else{
				myRectTransform.anchoredPosition = Vector2.zero;
			}
		}else{
			myRectTransform.anchoredPosition = Vector2.zero;
		}
	}

	public void LoadItem (string data)
	{
		ClearObject ();

		// An empty argument keeps the earlier payload, so the call just rebuilds the same list.
		if (data != string.Empty) {
			_data = data;
		}

		RefreshAndUpdateContent ();
	}

	public void RefreshAndUpdateContent ()
	{
		ClearObject ();

		List<LanlaTix.LeaderboardScore> leaderboard = JsonConvert.DeserializeObject<List<LanlaTix.LeaderboardScore>> (_data);

		// The player is matched by first and last name, ignoring case. The cached high score is
		// looked up for the current game, whose id comes from the platform panel or the scene
		// depending on SINGLE_GAME_PLATFORM. The higher value wins: a server 900 over a cached 700
		// updates the cache to 900, while a server 500 under a cached 700 shows 700.
		if (PlayerProfile.Name != null && leaderboard.Count > 0) {
			for (int currentLeaderIndex = 0; currentLeaderIndex < leaderboard.Count; currentLeaderIndex++) {
				if (leaderboard[currentLeaderIndex].name.ToLower () == PlayerProfile.FirstName.ToLower ()) {
					if (leaderboard[currentLeaderIndex].lastName.ToLower () == PlayerProfile.LastName.ToLower ()) {
						if (OfflineCache.Instance.Data.HiScores != null && OfflineCache.Instance.Data.HiScores.Count > 0
							&& OfflineCache.Instance.Data.HiScores.ContainsKey (ExclusiveConstants.SINGLE_GAME_PLATFORM
						                                                        ? PlatformPanelManager.Instance.gameInfo.IdAsString
						                                                        : SceneManager.Instance.gameInfo.IdAsString)) {
							long highScore =
								OfflineCache.Instance.Data.HiScores [ExclusiveConstants.SINGLE_GAME_PLATFORM
								                                     ? PlatformPanelManager.Instance.gameInfo.IdAsString
								                                     : SceneManager.Instance.gameInfo.IdAsString];
							if (leaderboard [currentLeaderIndex].score >= highScore) {
								OfflineCache.Instance.Data.HiScores [ExclusiveConstants.SINGLE_GAME_PLATFORM
								                                     ? PlatformPanelManager.Instance.gameInfo.IdAsString
								                                     : SceneManager.Instance.gameInfo.IdAsString]
									= leaderboard [currentLeaderIndex].score;
							} else {
								LanlaTix.LeaderboardScore newDataLeaderboard = leaderboard [currentLeaderIndex];
								newDataLeaderboard.score = highScore;
								leaderboard [currentLeaderIndex] = newDataLeaderboard;
							}
						}   
					}
				}
			}
		}

		// Bubble sort by score, highest first. On each swap the two entries also trade rank
		// values, so ranks stay tied to slots, and counter = -1 restarts the scan at index 0.
		// Example: [10 rank 1, 30 rank 2] becomes [30 rank 1, 10 rank 2].
		if (leaderboard.Count > 0) {
			for (int counter = 0; counter < leaderboard.Count; counter++) {
				if (counter + 1 < leaderboard.Count) {
					if (leaderboard [counter].score < leaderboard [counter + 1].score) {
						int tempRank = leaderboard [counter].rank;
                        
						LanlaTix.LeaderboardScore newDataLeaderboard = leaderboard [counter];
						LanlaTix.LeaderboardScore anotherDataLeaderboard = leaderboard [counter + 1];
                        
						newDataLeaderboard.rank = leaderboard [counter + 1].rank;
						anotherDataLeaderboard.rank = tempRank;
                        
						leaderboard [counter] = anotherDataLeaderboard;
						leaderboard [counter + 1] = newDataLeaderboard;
                        
						counter = -1;
					}
				}
			}
		}

		// Where neighbours share a rank but not a score, the lower score moves down one rank, and
		// the scan restarts until no such pair is left. Example: [50 rank 3, 40 rank 3] becomes
		// [50 rank 3, 40 rank 4]. Equal scores keep their shared rank.
		if (leaderboard.Count > 0) {
			for (int counter = 0; counter < leaderboard.Count; counter++) {
				if (counter + 1 < leaderboard.Count) {
					if (leaderboard [counter].rank == leaderboard [counter + 1].rank) {
						if (leaderboard [counter].score != leaderboard [counter + 1].score) {
							LanlaTix.LeaderboardScore newDataLeaderboard = leaderboard [counter];
							LanlaTix.LeaderboardScore anotherDataLeaderboard = leaderboard [counter + 1];
                            
							if (newDataLeaderboard.score < anotherDataLeaderboard.score) {
								newDataLeaderboard.rank = newDataLeaderboard.rank + 1; 
							} else if (newDataLeaderboard.score > anotherDataLeaderboard.score) {
								anotherDataLeaderboard.rank = anotherDataLeaderboard.rank + 1;
							}
                            
							leaderboard [counter] = newDataLeaderboard;
							leaderboard [counter + 1] = anotherDataLeaderboard;
							counter = -1;
						}
					}
				}
			}
		}

		if (leaderboard.Count > 0) {
			for (int counter = 0; counter < leaderboard.Count; counter++) {
				if (counter + 1 < leaderboard.Count) {
					if (leaderboard [counter].rank > leaderboard [counter + 1].rank) {
						LanlaTix.LeaderboardScore temp = leaderboard [counter];
						leaderboard [counter] = leaderboard [counter + 1];
						leaderboard [counter + 1] = temp;
						counter = -1;
					}
				}
			}
		}
        
		// ClearObject has just emptied _leader, so each entry here goes through CreateObject.
		for (int i = 0; i < leaderboard.Count; i++) {
			_children++;
			if (_leader.Count > i) {
				SetLeaderInfo (leaderboard [i], _leader [i]);
			} else {
				CreateObject (leaderboard [i], i);
			}
		}
        
		leaderboard.Clear ();
       
		RefreshLayout ();
		loader.SetActive (false);
	}
    
	/// <summary>
	/// Takes the pooled object at this index if there is one. Otherwise it instantiates the prefab
	/// under the content, resets its local transform so the layout places it, and adds it to the
	/// pool. Rows are created in order, so the index matches the position in _leader.
	/// </summary>
	private void CreateObject (LanlaTix.LeaderboardScore leaderInfo, int index)
	{
		GameObject newObj = null;
		if (leaderInfoPools.Count > index) {
			newObj = leaderInfoPools [index];
			newObj.SetActive (true);
		} else {
			newObj = Instantiate (leaderInfoPrefab);
			newObj.transform.SetParent (myRectTransform.transform);
			newObj.transform.localPosition = Vector3.zero;
			newObj.transform.localEulerAngles = Vector3.zero;
			newObj.transform.localScale = Vector3.one;
			leaderInfoPools.Add (newObj);
		}

		LeaderInfo newLeaderInfo = newObj.GetComponent<LeaderInfo> ();

		SetLeaderInfo (leaderInfo, newLeaderInfo);
		
		_leader.Add (newLeaderInfo);
	}

	/// <summary>
	/// When the row's full name matches the player's, ignoring case, the row becomes
	/// _currentLeader. If the row's score after SetupInfo is not above the entry's, the entry score
	/// is merged with the cached high score as above; otherwise the row's score is kept. The result
	/// goes to SetNewScore.
	/// </summary>
	private void SetLeaderInfo (LanlaTix.LeaderboardScore leaderInfo, LeaderInfo info)
	{
		info.SetupInfo (leaderInfo);

		if (PlayerProfile.Name!=null && leaderInfo.fullName.ToLower () == PlayerProfile.Name.ToLower ()) {
			_currentLeader = info;
            
			if (info.score <= leaderInfo.score) {
				if (OfflineCache.Instance.Data.HiScores != null && OfflineCache.Instance.Data.HiScores.Count > 0
					&& OfflineCache.Instance.Data.HiScores.ContainsKey (ExclusiveConstants.SINGLE_GAME_PLATFORM
				                                                        ? PlatformPanelManager.Instance.gameInfo.IdAsString
				                                                        : SceneManager.Instance.gameInfo.IdAsString)) {
					long highScore =
						OfflineCache.Instance.Data.HiScores [ExclusiveConstants.SINGLE_GAME_PLATFORM
						                                     ? PlatformPanelManager.Instance.gameInfo.IdAsString
						                                     : SceneManager.Instance.gameInfo.IdAsString];
					if (leaderInfo.score >= highScore) {
						OfflineCache.Instance.Data.HiScores [ExclusiveConstants.SINGLE_GAME_PLATFORM
						                                     ? PlatformPanelManager.Instance.gameInfo.IdAsString
						                                     : SceneManager.Instance.gameInfo.IdAsString]
							= leaderInfo.score;
					} else {
						leaderInfo.score = highScore;
					}
				}
			} else {
				leaderInfo.score = info.score;
			}
            
            
			info.SetNewScore (leaderInfo.score);
		}
	}

	/// <summary>
	/// Height is itemHeight per row plus spacing between rows. With itemHeight 180 and spacing 10,
	/// three rows give 540 + 20 = 560, not above MAX_HEIGHT, so scrolling stays off. Four rows give
	/// 750 and turn it on.
	/// </summary>
	private void RefreshLayout ()
	{
		if (PlayerProfile.Name!=null && _leader != null) {
			_currentLeader = _leader.Find (x => x.fullName.ToLower () == PlayerProfile.Name.ToLower ());
			float calculatedHeight = itemHeight * _children + layout.spacing * (_children - 1);
            
			if (_currentLeader != null && calculatedHeight > MAX_HEIGHT) {
				scrollRect.vertical = true;
				CheckLeaderPosition ();
			} else {
				scrollRect.vertical = false;
				myRectTransform.anchoredPosition = Vector2.zero;
			}
            
			myRectTransform.SetSizeWithCurrentAnchors (RectTransform.Axis.Vertical, calculatedHeight);
		} else {
			float calculatedHeight = itemHeight * _children + layout.spacing * (_children - 1);
           
			if (calculatedHeight > MAX_HEIGHT) {
				scrollRect.vertical = true;
				myRectTransform.anchoredPosition = Vector2.zero;
			} else {
				scrollRect.vertical = false;
				myRectTransform.anchoredPosition = Vector2.zero;
			}
            
			myRectTransform.SetSizeWithCurrentAnchors (RectTransform.Axis.Vertical, calculatedHeight);
		}

	}

	/// <summary>
	/// Offsets the list by rank minus two rows, clamped at 0. With ranks from 1 in row order, this
	/// keeps one row above the player visible. Example: rank 5, itemHeight 180 and spacing 10 give
	/// 3 * 190 = 570.
	/// </summary>
	private void CheckLeaderPosition ()
	{
		int rankInList = _currentLeader.rank - 2;
       
		if (rankInList < 0) {
			rankInList = 0;
		}
       
		var position = new Vector2 (0, rankInList * (itemHeight + layout.spacing));
       
		myRectTransform.anchoredPosition = position;
	}

}
