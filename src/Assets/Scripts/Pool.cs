/*
 * Keeps pre-made inactive copies of a prefab in a free list and moves them to an active list on
 * Spawn and back on Despawn. The pool never makes copies on demand and never shrinks. SetSize only
 * adds copies until the total reaches the requested size.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pre-made, inactive copies of a prefab, handed out and taken back. Active keeps the spawn order.
/// </summary>
public class Pool<T> where T : PooledBehaviour
{
	private T prefab;
	private Transform parent;
	private List<T> free;
	private List<T> active;

	public List<T> Active
	{
		get
		{
			return active;
		}
	}

	public int Size
	{
		get
		{
			return free.Count + active.Count;
		}
	}

	public Pool(T prefab, int size, Transform parent)
	{
		this.prefab = prefab;
		this.parent = parent;
		free = new List<T>();
		active = new List<T>();
		SetSize(size);
	}

	public void SetSize(int size)
	{
		while (Size < size)
		{
			T item = Object.Instantiate(prefab, parent);
			item.gameObject.SetActive(false);
			free.Add(item);
		}
	}

	public T Spawn(Transform parent)
	{
		// An empty pool returns null, so callers must check the result or grow the pool with
		// SetSize.
		if (free.Count == 0)
		{
			return null;
		}

		T item = free[free.Count - 1];
		free.RemoveAt(free.Count - 1);
		item.transform.SetParent(parent);
		active.Add(item);
		item.OnSpawn();
		return item;
	}

	public void Despawn(T item)
	{
		// Items that are not active, such as ones already despawned, are ignored and so are never
		// added to the free list twice.
		if (!active.Remove(item))
		{
			return;
		}

		item.OnDespawn();
		free.Add(item);
	}

	public void DespawnAll()
	{
		// The loop runs backwards because Despawn removes each item from active.
		for (int i = active.Count - 1; i >= 0; i--)
		{
			Despawn(active[i]);
		}
	}
}
