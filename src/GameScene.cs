using UnityEngine;


/**
 * @file GameScene.cs
 * \brief Game scene of the multi game platform (SceneManager adds it when a game's scene loads).
 **/
public class GameScene : PlatformGameScene 
{
}
