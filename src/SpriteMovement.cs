/*
 * Plays a four-direction walk cycle on the SpriteRenderer. SetDirection picks a sprite set by the
 * dominant X or Z component and steps through it on a timer; a zero direction shows the first
 * frame of the current set.
 */
using UnityEngine;

public class SpriteMovement : MonoBehaviour
{
    public Sprite[] upSprites;
    public Sprite[] downSprites;
    public Sprite[] leftSprites;
    public Sprite[] rightSprites;
    public float frameRate = 0.15f;

    private SpriteRenderer sr;
    private float timer;
    private int frameIndex;
    private Sprite[] currentSprites;

    void Awake()
    {
        sr = GetComponent<SpriteRenderer>();
        currentSprites = downSprites;
    }

    public void SetDirection(Vector3 direction)
    {
        if (direction == Vector3.zero)
        {
            frameIndex = 0;
            sr.sprite = currentSprites[0];
            return;
        }

        if (Mathf.Abs(direction.x) > Mathf.Abs(direction.z)) currentSprites = direction.x > 0 ? leftSprites : rightSprites;
        else currentSprites = direction.z > 0 ? upSprites : downSprites;

        Animate();
    }

    void Animate()
    {
        timer += Time.deltaTime;
        // frameRate is seconds per frame, so 0.15 s gives about 6.7 frames per second. Each array
        // needs at least one sprite for the modulo and the index to work.
        if (timer >= frameRate)
        {
            timer = 0;
            frameIndex = (frameIndex + 1) % currentSprites.Length;
            sr.sprite = currentSprites[frameIndex];
        }
    }
}
