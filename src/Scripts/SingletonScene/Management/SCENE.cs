// LOGO is the value before a manager sets its first scene.
public enum SCENE
{
	/// <summary>
	/// Members are numbered 0 to 4 in this order, so inserting one renumbers those after it.
	/// </summary>
	LOGO,
	INTRO,
	MAIN,
	GAME,
	DAILY
}
