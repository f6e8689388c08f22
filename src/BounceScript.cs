/*
 * Makes the object bob vertically: each frame an offset swings between -boundY and boundY, and the
 * position eases toward the current position shifted by that offset.
 */
using UnityEngine;

public class BounceScript : MonoBehaviour
{
    public float smoothing = 0.1f;
    public float jumpRate = 0.02f;
    public float boundY = 1.0f;

    float dribbleOffset;
    Vector3 modPos;
    Vector3 startPos;
    float dribbleDirection = 1;

    void Awake()
    {
        startPos = transform.position;
        dribbleOffset = 0;

    }
    void Update()
    {
        Dribble();
        modPos.Set(transform.position.x, transform.position.y + dribbleOffset, transform.position.z);

        transform.position = Vector3.Lerp(transform.position, modPos, smoothing * Time.deltaTime);
    }

    void Dribble()
    {
        // With the defaults, the offset rises 0.02 per frame and reverses after about 50 frames at
        // 1.0.
        dribbleOffset += jumpRate * dribbleDirection;

        if (dribbleOffset >= boundY)
            dribbleDirection = -1;
        else if (dribbleOffset <= -boundY)
            dribbleDirection = 1;

    }
}
