using UnityEngine;

/// <summary>
/// Keeps the camera on the target's height (plus an offset), easing toward it, so a fast fall leaves the view.
/// </summary>
public class FollowTarget : MonoBehaviour
{
	public Transform target;
	public Vector3 posOffset;
	public float speed = 5f;

	void LateUpdate()
	{
		Vector3 pos = target.position + posOffset;
		pos.x = 0f;
		transform.position = Vector3.Lerp(transform.position, pos, speed * Time.deltaTime);
	}
}
