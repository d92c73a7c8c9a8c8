/*
 * Runs a pooled pickup that slides horizontally to the mirror of its start x. It leaves when the
 * slide ends, or when a living player touches it. Either way, Remove clears BlockSpawner's
 * movingBlock if that is this object, returns the ticket to the pool and asks for the next block.
 * OnPause and OnResume hold and restart the slide.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// A ticket pickup that slides across above the top block; the player jumps to catch it.
/// </summary>
public class Ticket : PooledBehaviour
{
	Tweener moveTween;

	public void BeginMove(float speed)
	{
		StopMoving();
		// The slide is speed-based, so speed is in units per second: from x = 6 to -6 at speed 3
		// takes 4 seconds. Killing the old tween first stops two slides running at once.
		moveTween = transform.DOMoveX(-transform.position.x, speed, false).SetSpeedBased(true).SetEase(Ease.Linear).OnComplete(Remove);
	}

	void OnTriggerEnter2D(Collider2D col)
	{
		if (col.CompareTag("Player") && Singleton<PlayerController>.Instance.Alive)
		{
			Singleton<LLManager>.Instance.talnetroManager.CollectTicket(transform.position);
			AudioManager.Play("SFX/collect2", SoundType.SFX, 1f, null, false, false, false, 2f, 2f, 1f);
			Remove();
		}
	}

	void Remove()
	{
		if (Singleton<BlockSpawner>.Instance.movingBlock == gameObject)
			Singleton<BlockSpawner>.Instance.movingBlock = null;
		Singleton<BlockSpawner>.Instance.TicketPool.Despawn(this);
		Singleton<BlockSpawner>.Instance.SpawnNextBlock();
	}

	void StopMoving()
	{
		if (moveTween != null)
			moveTween.Kill();
	}

	public override void OnDespawn()
	{
		base.OnDespawn();
		StopMoving();
	}

	public void OnPause()
	{
		if (moveTween != null)
			moveTween.Pause();
	}

	public void OnResume()
	{
		if (moveTween != null)
			moveTween.Play();
	}
}
