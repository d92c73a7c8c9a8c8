/*
 * Spawns the blocks and tickets that slide in from alternating sides of the screen for the player
 * to land on, and runs the restack animation that lines up every active block in a centered
 * column. A spawn is normally queued through SpawnNextBlock's half-second delayed call, which the
 * player triggers on landing. Each spawn sets movingBlock, and no new countdown starts until it is
 * cleared. Restack freezes the player and the blocks, tweens the stack and the camera, and on
 * completion raises the speed bonus, moves the pickup and asks for the next block. OnPause and
 * OnResume forward to every pending tween and active pooled object so all motion stops and
 * restarts together.
 */
using DG.Tweening;
using UnityEngine;

public class BlockSpawner : Singleton<BlockSpawner>
{
    /// <summary>
    /// Gap added above the player's last landing height when a block is placed, so the block's
    /// bottom edge starts 0.5 units above it.
    /// </summary>
    private const float PADDING_Y = 0.5f;
    /// <summary>
    /// Spawn divides its block count by this, so the difficulty rises by one every 8 blocks.
    /// </summary>
    private const int COUNT_PER_DIFFICULTY = 8;
    /// <summary>
    /// Horizontal distance from the center to the spawn edge; blocks start a further half of their
    /// own width beyond it.
    /// </summary>
    private const float SCREENEDGE = 7.5f;
    private const float START_SPEED = 6f;
    /// <summary>
    /// Added to the speed bonus after each completed restack, and also used as the length of the
    /// first and last waits of the restack sequence.
    /// </summary>
    private const float SPEED_INCREASE_INTERVAL = 0.1f;
    /// <summary>
    /// Stored as a string because it is written into an EncryptedGameVariable; Spawn reads it back
    /// as a float.
    /// </summary>
    private const string TICKET_CHANCE = "0.1";

    public BlockController blockPrefab;
    public Ticket ticketPrefab;
    public BoxCollider2D startPlatform;
    public GameObject movingBlock;
    public GameObject restackItem;
    /// <summary>
    /// Flipped after every block or ticket spawn, so consecutive items come from opposite sides.
    /// </summary>
    private bool spawnRight;

    private Pool<BlockController> blockPool;
    public Pool<Ticket> TicketPool { get { return ticketPool;  } }
    private Pool<Ticket> ticketPool;
    public Pool<BlockController> BlockPool
    {
        get
        {
            return blockPool;
        }
    }
    /// <summary>
    /// Blocks spawned since the last Reset; ticket spawns do not add to it.
    /// </summary>
    private int count;

    /// <summary>
    /// Extra move speed on top of START_SPEED: set to zero by Reset and raised by 0.1 after each
    /// restack.
    /// </summary>
    private EncryptedGameVariable speedIncrease;
    private EncryptedGameVariable ticketChance;

    /// <summary>
    /// Pending call from SpawnNextBlock; SpawnNextBlock checks it so two spawns are not queued, and
    /// Restack kills it.
    /// </summary>
    public Tween delayedSpawn;
    /// <summary>
    /// Endless back-and-forth move of the restack pickup; PlaceRestack replaces it, and the
    /// tutorial kills it directly.
    /// </summary>
    public Tween restackTween;
    /// <summary>
    /// Restacks completed since Reset; each one places the pickup one unit higher.
    /// </summary>
    private int restacks;
    private Sequence restackSeq;


    protected override void Awake()
    {
        base.Awake();

        // The block pool starts with 100 objects, and Spawn grows it by 100 whenever all of them
        // are active.
        blockPool = new Pool<BlockController>(blockPrefab, 100, transform);
        ticketPool = new Pool<Ticket>(ticketPrefab, 2, transform);

        speedIncrease = new EncryptedGameVariable(ENCRYPTTYPE.FLOAT);
        speedIncrease.EncryptedVariable = "0";

        ticketChance = new EncryptedGameVariable(ENCRYPTTYPE.FLOAT);
        ticketChance.EncryptedVariable = TICKET_CHANCE;
    }

    private void Start()
    {
        PlaceRestack();
    }

    /// <summary>
    /// LLManager resets the player before calling this, so PlaceRestack reads the player's reset
    /// height. Any running restack sequence is killed before a fresh pickup is placed.
    /// </summary>
    public void Reset()
    {
        count = 0;
        restacks = 0;
        blockPool.DespawnAll();
        ticketPool.DespawnAll();
        speedIncrease.EncryptedVariable = "0";
        movingBlock = null;

        if(restackSeq != null)
        {
            restackSeq.Kill();
        }

        PlaceRestack();
    }

    [ContextMenu("Spawn")]
    public void Spawn()
    {
        // Nothing spawns while the mini-game manager is paused, and the spawn is not queued again.
        if(Singleton<LLManager>.Instance.talnetroManager.IsPaused)
        {
            return;
        }

        // Once the tutorial is complete, a spawn becomes a ticket with the 0.1 chance; the ticket
        // also sets movingBlock and flips the side.
        if(Singleton<LLManager>.Instance.talnetroManager.TutorialComplete && Random.value < ticketChance.GetDecryptedFloat)
        {
            SpawnTicket();
            return;
        }

        // The pool returns null when it has no free block; the else branch handles that case.
        BlockController block = blockPool.Spawn(transform);
        if (block != null)
        {
            movingBlock = block.gameObject;

            count++;

            // Example: blocks 1 to 7 get 7/8 = 0, and the 8th block gets 8/8 = 1.
            int difficulty = count / COUNT_PER_DIFFICULTY;

            // The block is given the platform the player stands on, or the start platform if the
            // player has not yet landed on a block.
            if (Singleton<PlayerController>.Instance.CurrentBlock == null)
            {
                block.Set(difficulty, startPlatform.gameObject);
            }
            else
            {
                block.Set(difficulty, Singleton<PlayerController>.Instance.CurrentBlock.gameObject);
            }

            // Example: with lastLanded.y = 4 and a block 1 unit tall and 2 units wide, pos.y = 4 +
            // 0.5 + 0.5 = 5, and pos.x = 8.5, negated to -8.5 when spawnRight is true.
            Vector3 pos = Vector3.zero;
            pos.y = Singleton<PlayerController>.Instance.lastLanded.y;
            pos.y += (block.Collider2D.size.y / 2f);
            pos.y += PADDING_Y;
            pos.x = SCREENEDGE + ((block.Collider2D.size.x / 2f));
            pos.x *= spawnRight ? -1 : 1;

            block.transform.position = pos;

            // Speed is 6 plus the bonus, for example 6.2 after two restacks.
            block.BeginMove(spawnRight, START_SPEED + speedIncrease.GetDecryptedFloat);

            spawnRight = !spawnRight;
        }
        else
        {
            // The pool grows and Spawn retries only when every block is active; a null result with
            // free capacity spawns nothing.
            if(blockPool.Active.Count >= blockPool.Size)
            {
                blockPool.SetSize(blockPool.Size + 100);
                Spawn();
            }
        }
    }

    /// <summary>
    /// Builds one DOTween sequence: freeze, line up the blocks, settle the player on top, sound and
    /// camera shake, return the camera, then restore control. lastPos and camTarget are captured by
    /// the callbacks to carry positions from one step to the next.
    /// </summary>
    [ContextMenu("Restack")]
    public void Restack()
    {
        Vector3 lastPos = Vector3.zero;
        Vector3 camTarget = Vector3.zero;

        restackSeq = DOTween.Sequence();
        // Runs when the sequence starts. Blocks are stopped and made kinematic so physics does not
        // fight the DOMove tweens that follow, and the pending spawn is cancelled so no new block
        // arrives during the restack.
        restackSeq.OnStart(() =>
        {
            // Turn off camera follow.
            Singleton<PlayerController>.Instance.cameraFollow.enabled = false;
            Singleton<PlayerController>.Instance.invincible = true;
            Singleton<PlayerController>.Instance.Rigidbody2D.constraints = RigidbodyConstraints2D.FreezeAll;
            Singleton<PlayerController>.Instance.canJump = false;
            delayedSpawn.Kill();
            restackItem.SetActive(false);
            for (int i = 0; i < blockPool.Active.Count; i++)
            {
                BlockController block = blockPool.Active[i];
                block.StopMoving();
                block.Rigidbody2D.isKinematic = true;
                block.Rigidbody2D.velocity = Vector2.zero;
                block.Rigidbody2D.angularVelocity = 0f;
            }
        });
        restackSeq.AppendInterval(SPEED_INCREASE_INTERVAL);
        restackSeq.AppendCallback(() =>
        {
            // Blocks stack in active-list order at x = 0, each centered half its height above the
            // top of the block below. The previous target (lastPos) is used rather than the
            // previous block's current position, which is still tweening. Example: start platform
            // at y = 0 with height 1, and blocks of height 1, give targets at y = 1 and then y =
            // 2.
            for (int i = 0; i < blockPool.Active.Count; i++)
            {
                BlockController block = blockPool.Active[i];

                BoxCollider2D bottomPlatformCollider = null;

                // Find bottom most platform.
                if (i == 0)
                {
                    bottomPlatformCollider = startPlatform.GetComponent<BoxCollider2D>();
                }
                else
                {
                    bottomPlatformCollider = blockPool.Active[i - 1].Collider2D;
                }

                Vector3 bottomTop = Vector3.zero;

                if (lastPos == Vector3.zero)
                {
                    bottomTop = bottomPlatformCollider.transform.position;
                }
                else
                {
                    bottomTop = lastPos;
                }
                bottomTop.x = 0f;
                bottomTop.y = bottomTop.y + ((bottomPlatformCollider.size.y / 2f)) + (block.Collider2D.size.y / 2f);

                block.transform.DOMove(bottomTop, 0.5f).SetEase(Ease.Linear);
                block.transform.DOLocalRotate(Vector3.zero, 0.25f);

                lastPos = bottomTop;
            }

            // The top block has only just begun its 0.5 s move, so this player target is
            // provisional; the next callback corrects it.
            BlockController topBlock = blockPool.Active.Last();

            Vector3 playerPos = Singleton<PlayerController>.Instance.transform.position;
            playerPos.x = 0f;
            playerPos.y = topBlock.transform.position.y + (topBlock.Collider2D.size.y / 2f);

            camTarget = playerPos + Singleton<PlayerController>.Instance.cameraFollow.posOffset;
            camTarget.x = 0f;
            Camera.main.transform.DOMove(camTarget, 0.2f).SetEase(Ease.Linear);

            Debug.Log(camTarget);

            // The player is lifted 3 units above the stack and dropped onto it in the next step.
            playerPos.y += 3f;
            Singleton<PlayerController>.Instance.transform.DOMove(playerPos, 0.5f).SetEase(Ease.Linear);
        });
        restackSeq.AppendInterval(0.5f);
        // By now the 0.5 s block moves have ended, so the top block's position gives the exact
        // landing height for the player and the camera.
        restackSeq.AppendCallback(() =>
        {
            BlockController topBlock = blockPool.Active.Last();

            Vector3 playerPos = Singleton<PlayerController>.Instance.transform.position;
            playerPos.x = 0f;
            playerPos.y = topBlock.transform.position.y + (topBlock.Collider2D.size.y / 2f);

            Singleton<PlayerController>.Instance.transform.DOMove(playerPos, 0.25f).SetEase(Ease.InOutBack);

            camTarget = playerPos + Singleton<PlayerController>.Instance.cameraFollow.posOffset;
            camTarget.x = 0f;
            Camera.main.transform.DOMove(camTarget, 0.25f).SetEase(Ease.Linear);
        });
        restackSeq.AppendInterval(0.25f);
        // The sound plays as the player lands, and then the camera shakes for 0.5 s.
        restackSeq.AppendCallback(Singleton<PlayerController>.Instance.PlayRestackSFX);
        restackSeq.Append(Camera.main.transform.DOShakePosition(0.5f, 1f));
        restackSeq.AppendInterval(0.4f);
        // Moves the camera back to the follow offset, centered at x = 0, before camera follow is
        // turned back on.
        restackSeq.AppendCallback(() => {
            Vector3 pos = Singleton<PlayerController>.Instance.transform.position + Singleton<PlayerController>.Instance.cameraFollow.posOffset;
            pos.x = 0f;
            Camera.main.transform.DOMove(pos, SPEED_INCREASE_INTERVAL).SetEase(Ease.Linear);
        });
        restackSeq.AppendInterval(SPEED_INCREASE_INTERVAL);

        // The player's current position becomes lastLanded, so the next block spawns relative to
        // the new stack height. movingBlock is cleared so that SpawnNextBlock can queue again.
        // Example: a bonus of "0" becomes "0.1".
        restackSeq.OnComplete(() => {
            Singleton<PlayerController>.Instance.cameraFollow.enabled = true;
            Singleton<PlayerController>.Instance.Rigidbody2D.constraints = RigidbodyConstraints2D.FreezeRotation;
            Singleton<PlayerController>.Instance.Rigidbody2D.velocity = Vector2.zero;
            Singleton<PlayerController>.Instance.Rigidbody2D.angularVelocity = 0f;
            Singleton<PlayerController>.Instance.invincible = false;
            Singleton<PlayerController>.Instance.canJump = true;
            Singleton<PlayerController>.Instance.lastLanded = Singleton<PlayerController>.Instance.transform.position;
            movingBlock = null;
            restacks++;
            speedIncrease.EncryptedVariable = (speedIncrease.GetDecryptedFloat + SPEED_INCREASE_INTERVAL).ToString();
            PlaceRestack();
            SpawnNextBlock();
        });
    }

    /// <summary>
    /// Queues Spawn after 0.5 s only when nothing is in flight, the player is alive, no restack is
    /// playing and no earlier delayed call is still running; otherwise it does nothing.
    /// </summary>
    public void SpawnNextBlock()
    {
        // If the play just respawned a block already, we shouldn't begin the countdown for the next.
        if(movingBlock == null && Singleton<PlayerController>.Instance.Alive)
        {
            if (restackSeq == null || (restackSeq != null && !restackSeq.IsPlaying()))
            {
                if(delayedSpawn != null)
                {
                    if (delayedSpawn.IsPlaying())
                    {
                        return;
                    }
                }
                delayedSpawn = DOVirtual.DelayedCall(0.5f, Singleton<BlockSpawner>.Instance.Spawn);
            }
        }
    }

    /// <summary>
    /// Pauses every pending tween and each active block and ticket; OnResume undoes this in the
    /// same order.
    /// </summary>
    public void OnPause()
    {
        if(delayedSpawn != null)
        {
            delayedSpawn.Pause();
        }
        if(restackSeq != null)
        {
            restackSeq.Pause();
        }
        if(restackTween != null)
        {
            restackTween.Pause();
        }
        foreach(BlockController block in blockPool.Active)
        {
            block.OnPause();
        }
        foreach(Ticket t in ticketPool.Active)
        {
            t.OnPause();
        }
    }

    public void OnResume()
    {
        if(delayedSpawn != null)
        {
            delayedSpawn.Play();
        }
        if(restackSeq != null)
        {
            restackSeq.Play();
        }
        if(restackTween != null)
        {
            restackTween.Play();
        }
        foreach(BlockController block in blockPool.Active)
        {
            block.OnResume();
        }
        foreach (Ticket t in ticketPool.Active)
        {
            t.OnResume();
        }
    }

    /// <summary>
    /// The pickup is placed 12 units above the player plus one per restack, at x = 2 or -2 at
    /// random, and loops to the mirrored x every 4 s. Example: after 3 restacks with the player at
    /// y = 20, it sits at y = 35.
    /// </summary>
    public void PlaceRestack()
    {
        restackItem.SetActive(true);

        Vector3 pos = Vector3.zero;
        pos.x = Random.value > 0.5 ? 2 : -2;
        pos.y = Singleton<PlayerController>.Instance.transform.position.y + 12f + restacks;

        restackItem.transform.position = pos;

        // Killing the old tween keeps a single loop driving the pickup.
        if(restackTween != null)
        {
            restackTween.Kill();
        }
        Vector3 dest = new Vector3(-pos.x, pos.y, 0f);
        restackTween = restackItem.transform.DOMove(dest, 4f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo).SetId(restackItem);
    }

    /// <summary>
    /// A ticket starts 3 units above the top of the current platform and exactly at SCREENEDGE,
    /// with no half-width added. It moves at 80% of the block speed, which is 4.8 with no bonus.
    /// </summary>
    public void SpawnTicket()
    {
        Ticket t = ticketPool.Spawn(transform);
        if(t != null)
        {
            movingBlock = t.gameObject;
            Vector3 pos = Vector3.zero;

            if (Singleton<PlayerController>.Instance.CurrentBlock == null)
            {
                pos.y = startPlatform.transform.position.y + (startPlatform.size.y / 2);
            }
            else
            {
                pos.y = Singleton<PlayerController>.Instance.CurrentBlock.transform.position.y + (Singleton<PlayerController>.Instance.CurrentBlock.Collider2D.size.y/2f);
            }

            pos.y += 3f;
            pos.x = SCREENEDGE;
            pos.x *= spawnRight ? -1 : 1;

            t.transform.position = pos;
            t.BeginMove((START_SPEED + speedIncrease.GetDecryptedFloat) * 0.8f);

            spawnRight = !spawnRight;
        }
    }
}
