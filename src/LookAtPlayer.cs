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
    [SerializeField][Range(0, 180)] private float xClamp = 70;

    [Space(15)]
    [SerializeField] private bool y = true;
    [SerializeField][Range(0, 180)] private float yClamp = 120;

    [Space(15)]
    [SerializeField] private bool z = true;
    [SerializeField][Range(0, 180)] private float zClamp = 0;

    /// <summary>
    /// Turns toward the player camera each frame, limiting each axis by its clamp; 180 means no
    /// limit.
    /// </summary>
    private void Update()
    {
        if (disable)
        {
            return;
        }

        Quaternion lookRotation = Quaternion.LookRotation(Player.Controller.playerCamera.transform.position - transform.position);

        // These are raw quaternion components (range -1..1), not degrees, so any clamp of 1 or
        // more has no effect.
        if (!x)
        {
            lookRotation.x = transform.rotation.x;
        }
        else
        {
            if (xClamp != 180)
            {
                lookRotation.x = Mathf.Clamp(lookRotation.x, -xClamp, xClamp);
            }
        }
        if (!y)
        {
            lookRotation.y = transform.rotation.y;
        }
        else
        {
            if (yClamp != 180)
            {
                lookRotation.y = Mathf.Clamp(lookRotation.y, -yClamp, yClamp);
            }
        }
        if (!z)
        {
            lookRotation.z = transform.rotation.z;
        }
        else
        {
            if (zClamp != 180)
            {
                lookRotation.z = Mathf.Clamp(lookRotation.z, -zClamp, zClamp);
            }
        }

        // speed * deltaTime is the blend fraction; at 5 and 60 fps the object closes about 8% of
        // the remaining gap per frame.
        transform.rotation = Quaternion.Slerp(transform.rotation, lookRotation, speed * Time.deltaTime);
    }
}
