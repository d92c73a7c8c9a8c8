using System.Collections;
using UnityEngine;


/**
 * @file GameScene.cs
 * \brief Game scene of the multi game platform: the game came from its asset bundle, so it starts playing by itself.
 **/
public class GameScene : PlatformGameScene 
{
	IEnumerator Start()
	{
		yield return new WaitForEndOfFrame();

		StartPlaying();
		CallStartGame();
	}
}
