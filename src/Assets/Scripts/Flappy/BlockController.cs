/*
 * Drives one pooled block: Set sizes and skins it, a DOTween tween slides it across, and it drops
 * under gravity when it hits the player or another block. Both stopping and reaching the far side
 * ask BlockSpawner for the next block. Landed blocks record the block resting on them, so a
 * kinematic stack can be released upward in one chain. Pause and resume save and restore the
 * physics state.
 */
using UnityEngine;
using System;
using Extensions;
using DB;
using DG.Tweening;

public class BlockController : PooledBehaviour {
	const float START_WIDTH = 3.5f;
	const float MIN_WIDTH = 1.0f;
	const float WIDTH_DECREASE = 0.1f;
	const float TALL_CHANCE = 0.05f;
	const float THIN_CHANCE = 0.02f;

	const float TALL_HEIGHT = 1.44f;
	const float TALL_WIDTH_DIFF = -1.5f;
	const float THIN_HEIGHT = 0.48f;
	const float THIN_WIDTH_DIFF = 2f;

	[SerializeField] BoxCollider2D collider2D;
	[SerializeField] SpriteRenderer sprite;
	[SerializeField] SpriteRenderer shadow;
	[SerializeField] Rigidbody2D rigidbody2D;

	Tweener moveTween;

	float pauseAngular;
	Vector2 pauseVel;

	BlockController above;

	public BoxCollider2D Collider2D
	{
		get
		{
			return collider2D;
		}
	}

	public Rigidbody2D Rigidbody2D
	{
		get
		{
			return rigidbody2D;
		}
	}

	public void Set(int difficulty, GameObject _target)
	{
		var size = Vector2.one;
		// Width shrinks by 0.1 per difficulty level. Difficulty 10 gives 3.5 − 1.0 = 2.5, and the
		// result is later clamped to at least 1.
		size.x = START_WIDTH - WIDTH_DECREASE * difficulty;
		size.y = 0.96f;
		if (LLManager.Instance.talnetroManager.TutorialComplete)
		{
			// Tall blocks come up in 5% of draws. The thin roll is a second, independent draw, so
			// thin blocks appear in about 0.95 × 0.02 ≈ 1.9% of blocks. Both only happen after the
			// tutorial.
			if (UnityEngine.Random.value <= TALL_CHANCE)
			{
				size.y = TALL_HEIGHT;
				size.x += TALL_WIDTH_DIFF;
			}
			else if (UnityEngine.Random.value <= THIN_CHANCE)
			{
				size.y = THIN_HEIGHT;
				size.x += THIN_WIDTH_DIFF;
			}
		}
		size.x = Mathf.Max(size.x, MIN_WIDTH);

		// The sprite is scaled by 4 below, so a quarter size renders at the same size as the
		// shadow.
		collider2D.size = size - new Vector2(0.01f, 0.01f);
		sprite.size = size * 0.25f;
		shadow.size = size;
		sprite.sprite = Database<DB.Block>.Instance.GetRandom().Sprite;
		Vector3 scale = Vector3.one * 4;
		// Random sign flips mirror the sprite horizontally, vertically or both.
		scale.x *= UnityEngine.Random.value < 0.5 ? 1 : -1;
		scale.y *= UnityEngine.Random.value < 0.5 ? 1 : -1;
		sprite.transform.localScale = scale;
	}

	public override void OnSpawn()
	{
		base.OnSpawn();
		rigidbody2D.constraints = RigidbodyConstraints2D.None;
		rigidbody2D.isKinematic = false;
		rigidbody2D.velocity = Vector2.zero;
		rigidbody2D.angularVelocity = 0f;
		// Zero gravity keeps a fresh block hovering until StopAndFall gives it gravity.
		rigidbody2D.gravityScale = 0f;
		rigidbody2D.mass = 1000f;

		transform.localEulerAngles = Vector3.zero;
		above = null;
	}

	public void BeginMove(bool right, float speed)
	{
		StopMoving();
		rigidbody2D.freezeRotation = true;
		// The tween drives x to its mirror position −x at a fixed speed. If it finishes without a
		// collision, the block despawns and the next one is spawned.
		moveTween = transform.DOMoveX(-transform.position.x, speed, false).SetSpeedBased(true).SetEase(Ease.Linear).OnComplete(() => {
			if (Singleton<BlockSpawner>.Instance.movingBlock == this.gameObject)
				Singleton<BlockSpawner>.Instance.movingBlock = null;
			Singleton<BlockSpawner>.Instance.BlockPool.Despawn(this);
			Singleton<BlockSpawner>.Instance.SpawnNextBlock();
		});
	}

	void OnCollisionEnter2D(Collision2D col)
	{
		// The landing sound plays only when this block is not sliding.
		if (moveTween == null || (moveTween != null && !moveTween.IsPlaying()))
		{
			if (PlayerController.Instance.Alive && !PlatformPanelManager.Instance.isShowChallenge) {
				PlayerController.Instance.PlayLand();
			}
		}

		if (col.gameObject.CompareTag("Player"))
		{
			StopAndFall();
			// A kinematic block hit by the player is released together with every block linked
			// above it.
			if (rigidbody2D.isKinematic)
				UnfreezeTouching();
		}
		else if (col.gameObject.CompareTag("Block"))
		{
			StopAndFall();
			rigidbody2D.freezeRotation = false;
			if (col.transform.position.y > transform.position.y)
			{
				var block = col.gameObject.GetComponent<BlockController>();
				above = block;
			}
		}
	}

	public void UnfreezeTouching()
	{
		rigidbody2D.isKinematic = false;

		if (above != null)
		{
			above.UnfreezeTouching();
		}
	}

	void OnCollisionExit2D(Collision2D col)
	{
		if (col.gameObject.CompareTag("Block"))
		{
			if (col.gameObject.GetComponent<BlockController>() == above)
				above = null;
		}
	}

	protected virtual void OnTriggerEnter2D(Collider2D col)
	{
		if (col.CompareTag("Death") && !PlayerController.Instance.invincible)
		{
			PlayerController.Instance.Die();
		}
		else if (col.name == "BlockDespawn")
		{
			Singleton<BlockSpawner>.Instance.BlockPool.Despawn(this);
		}
	}

	void StopAndFall()
	{
		// The playing-tween guard runs this once per block. After StopMoving kills the tween,
		// later collisions skip it, so SpawnNextBlock is not called twice.
		if (moveTween != null && moveTween.IsPlaying())
		{
			StopMoving();
			rigidbody2D.velocity = Vector2.zero;
			rigidbody2D.gravityScale = 6f;
			rigidbody2D.angularVelocity = 0.0f;
			transform.localEulerAngles = Vector3.zero;
			if (Singleton<BlockSpawner>.Instance.movingBlock == this.gameObject)
				Singleton<BlockSpawner>.Instance.movingBlock = null;
			Singleton<BlockSpawner>.Instance.SpawnNextBlock();
		}
	}

	public void StopMoving()
	{
		if (moveTween != null)
			moveTween.Kill();
	}

	public override void OnDespawn()
	{
		base.OnDespawn();
		rigidbody2D.isKinematic = false;
		rigidbody2D.velocity = Vector2.zero;
		rigidbody2D.angularVelocity = 0f;
		rigidbody2D.gravityScale = 0f;
		StopMoving();
	}

	public void OnPause()
	{
		if (moveTween != null)
			moveTween.Pause();
		pauseVel = rigidbody2D.velocity;
		pauseAngular = rigidbody2D.angularVelocity;
		rigidbody2D.constraints = RigidbodyConstraints2D.FreezeAll;
	}

	public void OnResume()
	{
		if (moveTween != null)
			moveTween.Play();
		rigidbody2D.constraints = RigidbodyConstraints2D.None;
		// Rotation stays frozen on resume only while the block is still sliding.
		rigidbody2D.freezeRotation = moveTween != null && moveTween.IsPlaying();
		rigidbody2D.velocity = pauseVel;
		rigidbody2D.angularVelocity = pauseAngular;
	}
}
