using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SoomlaManager : MonoBehaviour
{
	private static SoomlaManager _instance;

	private bool _initalized = false;
	private string _appKey = string.Empty;

	/// <summary>
	/// Lazy singleton. It reuses a SoomlaManager already in the scene, or else creates a GameObject
	/// to hold one, and caches the result.
	/// </summary>
	public static SoomlaManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(SoomlaManager)) as SoomlaManager;
				if( _instance == null )
				{
					_instance = new GameObject("SoomlaManager").AddComponent<SoomlaManager>();				
				}
			}
			return _instance;
		}
	}

	public void StartTracking()
	{
		// Initialises at most once, and only after an app key is set. With an empty key every call
		// does nothing.
		if( !_initalized && _appKey != string.Empty )
		{
			string myId = PlayerPrefs.GetString("BigTimeUserID", string.Empty);
			// Waits for a stored user ID. A later call made after the ID is saved will still
			// initialise.
			if( myId != string.Empty )
			{
				Soomla.Traceback.SoomlaTraceback.Initialize( _appKey, myId );
				_initalized = true;
			}				
		}
	}
}

[System.Serializable]
public struct ScoreEvent : System.Runtime.Serialization.ISerializable, IEqualityComparer<ScoreEvent> {
	// Game Name
	public string GameName;
	// Game Quantity
	public string Quantity;	
	// Game Slots
	public string Slots;	

	//Booster
	public bool HasBooster;
	
	/// <summary>
	/// The key names here must match those written in GetObjectData, or deserialising fails.
	/// </summary>
	public ScoreEvent(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
		GameName 				= (string)info.GetValue( "gameName", typeof(string));
		Quantity				= (string)info.GetValue( "quantity", typeof(string));		
		Slots					= (string)info.GetValue( "slots", typeof(string));		
		HasBooster				= (bool)info.GetValue( "needBooster", typeof(bool));		
	}
	
	///<summary>
	///Test for equality of two ScoreEvent structs. This will test all four values.
	///</summary>
	public bool Equals(ScoreEvent s1, ScoreEvent s2) {
		if (s1.GameName == s2.GameName && s1.Quantity == s2.Quantity && s1.Slots == s2.Slots && s1.HasBooster == s2.HasBooster) {
			return true;
		} else {
			return false;
		}
	} // Equals
	
	/// <summary>
	/// Hashes only GameName and Quantity, so events that are equal under Equals still hash alike. A
	/// null GameName or Quantity throws here.
	/// </summary>
	public int GetHashCode(ScoreEvent s) {
		return (s.GameName.GetHashCode() ^ s.Quantity.GetHashCode()).GetHashCode();
	} // GetHashCode
	
	///<summary>
	///This function is only called when someone calls Serialize() and passes in this object. This is how you
	///let the serializer know what's in this variable.
	///</summary>
	public void GetObjectData( System.Runtime.Serialization.SerializationInfo info , System.Runtime.Serialization.StreamingContext context) {
		info.AddValue( "gameName", this.GameName, typeof(string));
		info.AddValue( "quantity", this.Quantity, typeof(string));		
		info.AddValue( "slots", this.Slots, typeof(string));		
		info.AddValue( "needBooster", this.HasBooster, typeof(bool));
	}
}
