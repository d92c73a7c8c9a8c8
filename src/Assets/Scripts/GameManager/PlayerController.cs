/*
 * Drives the player character: jumps with a fixed impulse, detects landings through trigger
 * contacts, and handles death. The first landing on each block scores once. Every landing records
 * the height that BlockSpawner uses to place the next block, advances the background, and asks for
 * a new block when none is in flight. Reset, OnStart, PlayDeath and the pause pair set the alive,
 * canJump and rigidbody-constraint state that LLManager and BlockSpawner's restack read and
 * change.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using TALNETRO.MiniGame;

public class PlayerController : Singleton<PlayerController>
{
    public Rigidbody2D Rigidbody2D { get { return rigidbody2D; } } 
    /// <summary>
    /// The jump impulse is stored as a string and read back as a float through an
    /// EncryptedGameVariable.
    /// </summary>
    private const string JUMP_FORCE = "20000";
    // The distance in units from current to last lowest to trigger the overlay change.
    public const float OVERLAY_CHANGE = 6.65f;

    [SerializeField] private Rigidbody2D rigidbody2D;

    [SerializeField] private ParticleSystem deathBurst;
    [SerializeField] private GameObject character;
    [SerializeField] private Animator animator;
    public FollowTarget cameraFollow;

    private EncryptedGameVariable jumpForce;

    /// <summary>
    /// Cleared by DoJump and by a restack; set on landing, on the start platform and by OnStart.
    /// </summary>
    public bool canJump;

    private bool alive;
    public bool Alive { get { return alive; } }

    /// <summary>
    /// Blocks already scored this run; cleared in Reset.
    /// </summary>
    private List<BlockController> landedBlocks;
    
    // Current block that the player is on.
    private BlockController currentBlock;

    public BlockController CurrentBlock { get { return currentBlock; } }

    // Last spot that we spawned the background at.
    public Vector3 lastBackgroundSpawn;

    // Last spot that we changed the background overlay at.
    public Vector3 lastOverlayChange;

    // Last height that the player landed at (Including the Restack height bump).
    public Vector3 lastLanded;

    // Pausing stuff.
    private float pauseAngular;
    /// <summary>
    /// Velocity saved by OnPause and restored by OnResume.
    /// </summary>
    private Vector2 pauseVel;

    // Restack
    public bool invincible;

    protected override void Awake()
    {
        base.Awake();
        landedBlocks = new List<BlockController>();

        jumpForce = new EncryptedGameVariable(ENCRYPTTYPE.FLOAT);
        jumpForce.EncryptedVariable = JUMP_FORCE;
    }

    /// <summary>
    /// Input entry point, blocked while the challenge panel is shown or while airborne; the
    /// tutorial calls DoJump directly to bypass these checks.
    /// </summary>
    public void Jump()
    {
        if (!PlatformPanelManager.Instance.isShowChallenge && canJump)
        {
            DoJump();
        }
    }

    public void DoJump()
    {
        animator.SetTrigger("Jump");
        // Zeroing motion and rotation first gives every jump the same height, whatever the player
        // was doing before.
        rigidbody2D.velocity = Vector2.zero;
        rigidbody2D.angularVelocity = 0f;
        transform.localEulerAngles = Vector3.zero;
        rigidbody2D.AddForce(Vector2.up * jumpForce.GetDecryptedFloat, ForceMode2D.Impulse);

        AudioManager.Play("SFX/jump", SoundType.SFX, 1f, null, false, false, false, 2f, 2f, 1f);

        canJump = false;
    }

    /// <summary>
    /// While grounded, lastLanded follows the player every physics step.
    /// </summary>
    void FixedUpdate()
    {
        if (canJump)
        {
            lastLanded = transform.position;
        }
    }

    /// <summary>
    /// All triggers are ignored after death. A block tag is checked first, then the StartPlatform
    /// and FallDeath names, then the Restack tag.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D col)
    {
        if(!alive)
        {
            return;
        }

        if (col.CompareTag("Block"))
        {
            BlockController block = col.GetComponent<BlockController>();
            CheckLanding(block);
        }
        else if (col.name == "StartPlatform")
        {
            canJump = true;
            currentBlock = null;
            animator.SetTrigger("Land");
            animator.ResetTrigger("Jump");
            lastLanded = transform.position;
        }
        else if(col.name == "FallDeath")
        {
            Die();
        }
        else if(col.CompareTag("Restack"))
        {
            // Each entry into a Restack-tagged trigger starts a new restack sequence; the sequence
            // hides the pickup as it starts.
            Singleton<BlockSpawner>.Instance.Restack();
            AudioManager.Play("SFX/collect2", SoundType.SFX, 1f, null, false, false, false, 2f, 2f, 1f);
        }
    }

    void CheckLanding(BlockController block)
    {
        if(block != null)
        {
            Landed(block);
        }
    }

    void Landed(BlockController block)
    {
        if (alive)
        {
            lastLanded = transform.position;
            if (!landedBlocks.Contains(block))
            {
                Singleton<LLManager>.Instance.talnetroManager.IncreaseScore(1, Vector3.zero);
                landedBlocks.Add(block);
            }

            animator.SetTrigger("Land");
            animator.ResetTrigger("Jump");
            canJump = true;
            currentBlock = block;

            // A background piece is added every 35 units climbed, and the overlay advances every
            // 6.65 units. Example: after Reset, lastOverlayChange.y = 1.66, so the first
            // NextOverlay happens above y = 8.31.
            if(transform.position.y > lastBackgroundSpawn.y + 35f)
            {
                lastBackgroundSpawn = transform.position;
                Singleton<BackgroundManager>.Instance.SpawnMore();
            }

            if(transform.position.y > lastOverlayChange.y + OVERLAY_CHANGE)
            {
                lastOverlayChange = transform.position;
                Singleton<BackgroundManager>.Instance.NextOverlay();
            }
            else
            {
                Singleton<BackgroundManager>.Instance.UpdateOverlay();
            }

            // Asks for a block only when none is in flight; SpawnNextBlock repeats this check.
            if(Singleton<BlockSpawner>.Instance.movingBlock == null)
            {
                Singleton<BlockSpawner>.Instance.SpawnNextBlock();
            }
        }
    }

    /// <summary>
    /// Leaving every camera's view counts as death, the same as touching FallDeath.
    /// </summary>
    private void OnBecameInvisible()
    {
        Die();
    }

    /// <summary>
    /// GameOver calls PlayDeath, which clears alive, so later Die calls do nothing.
    /// </summary>
    public void Die()
    {
        if (alive)
        {
            Singleton<LLManager>.Instance.GameOver();
        }
    }

    public void PlayDeath()
    {
        if(!alive)
        {
            return;
        }

        rigidbody2D.velocity = Vector3.zero;
        rigidbody2D.constraints = RigidbodyConstraints2D.FreezeAll;

        character.gameObject.SetActive(false);
        deathBurst.Play();

        alive = false;

        AudioManager.Play("SFX/death", SoundType.SFX, 1f, null, false, false, false, 2f, 2f, 1f);

        // Leave the camera where it is.
        cameraFollow.enabled = false;
    }

    /// <summary>
    /// alive stays false until OnStart. Setting localPosition to zero returns the player to its
    /// parent's origin, and the overlay baseline is set to y = 1.66.
    /// </summary>
    public void Reset()
    {
        alive = false;

        rigidbody2D.velocity = Vector3.zero;
        rigidbody2D.angularVelocity = 0f;
        rigidbody2D.constraints = RigidbodyConstraints2D.FreezeRotation;

        character.gameObject.SetActive(true);

        transform.localPosition = Vector3.zero;
        transform.localEulerAngles = Vector3.zero;

        canJump = false;

        currentBlock = null;

        lastBackgroundSpawn = transform.position;
        lastOverlayChange = new Vector3(0f, 1.66f, 0f);
        landedBlocks.Clear();

        cameraFollow.enabled = true;

        animator.SetTrigger("Reset");
    }

    public void OnStart()
    {
        canJump = true;
        alive = true;
        cameraFollow.enabled = true;
        invincible = false;
    }

    /// <summary>
    /// Freezes all axes; OnResume restores FreezeRotation rather than whatever constraints were set
    /// before.
    /// </summary>
    public void OnPause()
    {
        pauseVel = rigidbody2D.velocity;
        pauseAngular = rigidbody2D.angularVelocity;
        rigidbody2D.constraints = RigidbodyConstraints2D.FreezeAll;
    }

    public void OnResume()
    {
        rigidbody2D.constraints = RigidbodyConstraints2D.FreezeRotation;
        rigidbody2D.velocity = pauseVel;
        rigidbody2D.angularVelocity = pauseAngular;
    }

    /// <summary>
    /// Sets the character based on the index.
    /// </summary>
    public void SetCharacter(int cIndex)
    {
        // The death particles are reparented to the player below, so PlayDeath can still play them
        // after it deactivates the character; they are therefore destroyed separately here.
        Destroy(character);
        if (deathBurst != null)
        {
            Destroy(deathBurst.gameObject);
        }
        DB.Character characterData = Singleton<DB.Database<DB.Character>>.Instance.Get(cIndex);
        animator = Instantiate<Animator>(characterData.Prefab, transform);
        character = animator.gameObject;
        deathBurst = character.transform.Find("DeathParticles").GetComponent<ParticleSystem>();
        deathBurst.transform.parent = transform;
    }

    public void PlayRestackSFX()
    {
        AudioManager.Play("SFX/restack", SoundType.SFX, 1f, null, false, false, false, 2f, 2f, 1f);
    }

    /// <summary>
    /// Random.Range with int arguments returns 0, 1 or 2, so each of the three sounds is equally
    /// likely.
    /// </summary>
    public void PlayLand()
    {
        switch(Random.Range(0, 3))
        {
            case 0:
                AudioManager.Play("SFX/land3", SoundType.SFX, 1f, null, false, false, false, 2f, 2f, 1f);
                break;
            case 1:
                AudioManager.Play("SFX/land2", SoundType.SFX, 1f, null, false, false, false, 2f, 2f, 1f);
                break;
            default:
                AudioManager.Play("SFX/land", SoundType.SFX, 1f, null, false, false, false, 2f, 2f, 1f);
                break;
        }
    }
}
