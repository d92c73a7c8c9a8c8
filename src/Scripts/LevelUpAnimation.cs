/*
 * Shows a level-up banner: FadeIn activates the object, sets the level text and plays "levelup";
 * Fadeout plays "levelFade" one second later, and HideObject deactivates the object.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

[RequireComponent (typeof(Animation))]
public class LevelUpAnimation : MonoBehaviour
{

	public TextMesh level;
	private Animation _animation;

	private void Awake ()
	{
		_animation = GetComponent<Animation> ();
	}

	public void FadeIn (int lv)
	{
		gameObject.SetActive (true);
		level.text = lv.ToString ();
		_animation.Play ("levelup");
	}

	private void Fadeout ()
	{
		StartCoroutine (WaitForFadeOut ());
	}

	private IEnumerator WaitForFadeOut ()
	{
		yield return new WaitForSeconds (1);
		_animation.Play ("levelFade");
	}

	private void HideObject ()
	{
		gameObject.SetActive (false);
	}
}
