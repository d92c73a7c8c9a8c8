/*
 * Moves the camera up to the player's height whenever the player gets more than 8 units away
 * vertically, and shakes the camera's parent when Shake is called. PlayerMovement.moveCamera is
 * the shared flag: this script sets it to start a move and clears it when the move ends.
 * isGameOver blocks new moves.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CameraFollow : MonoBehaviour {
    Transform target;
    PlayerMovement playerMovement;

    float t;
    float yPos;

    bool checkYposOnce = true;
    int offset = 1;

    Transform camParent;

    void Start() {
        target = GameObject.Find("Player").transform;
        playerMovement = target.GetComponent<PlayerMovement>();
        camParent = transform.parent;
    }

    void Update() {
        if(target) {
            // offset acts as a latch, so a move already in progress is not started again.
            if(Mathf.Abs(target.position.y - transform.position.y) > 8 && offset == 1 && playerMovement.isGameOver == false) {
                offset = -1;
                playerMovement.moveCamera = true;
            }

            if(playerMovement.moveCamera) {
                print("move camera up");
            
                // The target height is captured once per move, so the camera heads to where the
                // player was when the move began.
                if(checkYposOnce) {
                    checkYposOnce = false;
                    yPos = target.position.y;
                }

                transform.localPosition = Vector3.Lerp(transform.localPosition, new Vector3(0, yPos, -10), t);

                if(t < 1) {
                    // t grows by deltaTime/0.3, so a move lasts about 0.3 seconds.
                    t += Time.deltaTime / 0.3f;
                } else {
                    t = 0;
                    playerMovement.moveCamera = false;
                    checkYposOnce = true;
                    offset = 1;
                }
            }
        }

    if (shake_intensity > 0)
    {
        // The shake moves the parent, so it does not fight the local position set above.
        camParent.position = originPosition + Random.insideUnitSphere * shake_intensity;
        camParent.rotation =
            new Quaternion(originRotation.x + Random.Range(-shake_intensity, shake_intensity) * .2f,
                          originRotation.y + Random.Range(-shake_intensity, shake_intensity) * .2f,
                          originRotation.z + Random.Range(-shake_intensity, shake_intensity) * .2f,
                          originRotation.w + Random.Range(-shake_intensity, shake_intensity) * .2f);
        // Decay is per frame: from 0.08 at 0.002 a frame, the shake lasts 40 frames and then the
        // parent is restored.
        shake_intensity -= shake_decay;
        if (shake_intensity <= 0)
        {
            camParent.position = originPosition;
                camParent.rotation = originRotation;
        }
    }
    }
    Vector3 originPosition;
    Quaternion originRotation;
    float shake_decay;
    float shake_intensity;
    public void Shake()
    {
            originPosition = camParent.position;
            originRotation = camParent.rotation;
            shake_intensity = .08f;
            shake_decay = 0.002f;
    }
}
