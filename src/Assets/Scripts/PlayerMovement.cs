/*
 * Handles the player's tap-to-jump, landing detection, game-over trigger and sound effects. A
 * collision with a Ground or Box object sets canJump, and each jump clears it. Game over comes
 * from leaving the view or touching a Box trigger. It shakes the camera and sets isGameOver, which
 * CameraFollow also reads.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class PlayerMovement : Singleton<PlayerMovement> {
    [HideInInspector]
    public bool canJump;
    [HideInInspector]
    public bool moveCamera;
    [HideInInspector]
    public bool isGameOver;

    public Rigidbody2D rb;
    AudioSource audioSource;

    public AudioClip jumpSound;
    public AudioClip jump2Sound;
    public AudioClip deathSound;
    public AudioClip landingSound;
    public AudioClip coinSound;

    float jumpSpeed = 100;
    float targetRotation = 10f;

    Transform circle;
    float t;
    float animT;

    void Start() {
        audioSource = transform.GetComponent<AudioSource>();
        rb = transform.GetComponent<Rigidbody2D>();

        circle = transform.Find("circle");
    }

    void Update() {
        if(isGameOver) {
            circle.gameObject.SetActive(true);
            // After game over, the circle grows toward scale 2 over about 0.25 seconds and is then
            // hidden every frame.
            circle.localScale = Vector3.Lerp(circle.localScale, new Vector3(2, 2, 2), animT);
            if(animT < 1f) {
                animT += Time.deltaTime / 0.25f;
            } else {
                circle.gameObject.SetActive(false);
            }
        }

        if (canJump && !isGameOver && Input.GetMouseButtonDown(0)) {
            PlayJumpSound();
            // Applies an upward impulse of 100, once per tap.
            rb.AddForce(Vector2.up * jumpSpeed, ForceMode2D.Impulse);
            canJump = false;
        }
    }

    /// <summary>
    /// Unity calls this when the renderer leaves every camera's view, which ends the game.
    /// </summary>
    void OnBecameInvisible() {
        if (!isGameOver) {
            GameOver();
        }
    }

    void OnCollisionEnter2D(Collision2D coll) {
        if (!isGameOver) {

            if (coll.gameObject.tag == "Ground") {
                // The landing sound plays only when arriving from the air, not on repeated
                // contacts while grounded.
                if(!canJump)
                {
                    PlayLandingSound();
                }
                canJump = true;
            }

            if (coll.gameObject.tag == "Box") {
                if(!canJump)
                {
                    PlayLandingSound();
                }
                canJump = true;
            }
        }
    }

    IEnumerator JumpAnimation() {
        yield return new WaitForEndOfFrame();
        // Squashes to 0.9 for 0.2 seconds, starting at the end of the current frame.
        transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
        yield return new WaitForSeconds(0.2f);
        transform.localScale = new Vector3(1f, 1f, 1f);
    }

    void GameOver() {
		// Requires the main camera to carry a CameraFollow component.
		Camera.main.transform.GetComponent<CameraFollow>().Shake();
        PlayDeathSound();
        isGameOver = true;
        StartCoroutine(ShowGameOverAfterDelay());
    }

    IEnumerator ShowGameOverAfterDelay() {
        yield return new WaitForSeconds(1f);
    }

    void OnTriggerEnter2D(Collider2D other) {
        if (other.gameObject.tag == "Box" && !isGameOver) {
            GameOver();
        }
    }

    static void HighScoreCheck(bool result) {
        if (result) {
            Debug.Log("score submission successful");
        } else {
            Debug.Log("score submission failed");
        }
    }

    void PlayJumpSound() {
        StartCoroutine(JumpAnimation());
        audioSource.PlayOneShot(jumpSound);
    }

    void PlayDeathSound() {
        audioSource.PlayOneShot(deathSound);
    }

    public void PlayCoinCollectionSound() {
        audioSource.PlayOneShot(coinSound);
    }

    void PlayLandingSound() {
        audioSource.PlayOneShot(landingSound);
    }
}
