/*
 * Turns this object each frame toward the player's camera, smoothly via Slerp. Each Euler axis is
 * either held at its current value or limited to a symmetric range; setting disable stops the
 * turning.
 */
using UnityEngine;
using UnityEngine.Localization;
using static MonsterAI;

public class LookAtPlayer : MonoBehaviour
{
    [Header("Settings")]
    public bool disable;

    [SerializeField] private float speed = 5;

    [Header("Constraints")]
    [SerializeField] private bool x = true;
    /// <summary>
    /// A value of 180 skips clamping entirely; the range is measured from world zero, not from the
    /// object's starting rotation.
    /// </summary>
    [SerializeField][Range(0, 180)] private float xClamp = 70;

    [Space(15)]
    [SerializeField] private bool y = true;
    [SerializeField][Range(0, 180)] private float yClamp = 120;

    [Space(15)]
    [SerializeField] private bool z = true;
    [SerializeField][Range(0, 180)] private float zClamp = 0;

    private void Update()
    {
        if (disable)
        {
            return;
        }

        Vector3 lookRotation = Quaternion.LookRotation(Player.Controller.playerCamera.transform.position - transform.position).eulerAngles;

        // Each axis is a signed angle in degrees, so a clamp limits it to ±clamp.
        if (!x)
        {
            lookRotation.x = transform.eulerAngles.x;
        }
        else
        {
            if (xClamp != 180)
            {
                // Example with xClamp 70: eulerAngles 300 becomes a DeltaAngle of -60 and stays;
                // 250 becomes -110 and is clamped to -70.
                lookRotation.x = Mathf.Clamp(Mathf.DeltaAngle(0, lookRotation.x), -xClamp, xClamp);
            }
        }
        if (!y)
        {
            lookRotation.y = transform.eulerAngles.y;
        }
        else
        {
            if (yClamp != 180)
            {
                lookRotation.y = Mathf.Clamp(Mathf.DeltaAngle(0, lookRotation.y), -yClamp, yClamp);
            }
        }
        if (!z)
        {
            lookRotation.z = transform.eulerAngles.z;
        }
        else
        {
            if (zClamp != 180)
            {
                lookRotation.z = Mathf.Clamp(Mathf.DeltaAngle(0, lookRotation.z), -zClamp, zClamp);
            }
        }

        // The factor speed*deltaTime, e.g. 5*0.016 = 0.08, covers that fraction of the remaining
        // angle per frame, so turning eases out and depends on frame rate.
        transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(lookRotation), speed * Time.deltaTime);
    }
}
