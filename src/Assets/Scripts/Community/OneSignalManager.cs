/*
 * Empty MonoBehaviour: Start and HandleNotification have no bodies.
 */
using UnityEngine;
using System.Collections.Generic;

public class OneSignalManager : MonoBehaviour {

              void Start () {
                        
				}

		private static void HandleNotification(string message, Dictionary<string, object> additionalData, bool isActive){
		}
}
