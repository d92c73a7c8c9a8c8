using UnityEngine;

/// <summary>
/// A component kept in a Pool: told when it is taken out and when it is given back.
/// </summary>
public abstract class PooledBehaviour : MonoBehaviour
{
	public virtual void OnSpawn()
	{
		gameObject.SetActive(true);
	}

	public virtual void OnDespawn()
	{
		gameObject.SetActive(false);
	}
}
