/*
 * Tracks whether an item is held or was released within the last holdTimeDelay seconds and exposes
 * that as wasHold. It also plays a hit sound when the item collides with anything not tagged
 * Player.
 */
using UnityEngine;

public class Item : MonoBehaviour
{
    public bool holdingItem, wasHold;

    [SerializeField] private float holdTimeDelay = 2;
    /// <summary>
    /// Counts down after release; wasHold stays true until it reaches zero.
    /// </summary>
    private float holdTimeDelayTimer;

    public Rigidbody rb;

    public Collider collider;

    private void Start()
    {
        if (rb == null)
        {
            rb = GetComponent<Rigidbody>();
        }
        if (collider == null)
        {
            collider = GetComponent<Collider>();
        }

        GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
        foreach (var player in players)
        {
            Collider[] colliders = player.GetComponents<Collider>();
            // This loop variable shadows the field, so the field is reached as this.collider; only
            // colliders on Player-tagged objects present at Start are ignored.
            foreach (var collider in colliders)
            {
                Physics.IgnoreCollision(this.collider, collider);
            }
        }

        // Starting full means wasHold is true for the first holdTimeDelay seconds even if the item
        // was never held, e.g. 2 s by default.
        holdTimeDelayTimer = holdTimeDelay;
    }

    private void Update()
    {
        if (holdingItem)
        {
            holdTimeDelayTimer = holdTimeDelay;
            wasHold = true;
        }
        else
        {
            if (holdTimeDelayTimer > 0)
            {
                wasHold = true;
                holdTimeDelayTimer -= Time.deltaTime;
            }
            else
            {
                wasHold = false;
            }
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.collider.gameObject.tag != "Player")
        {
            AudioManager.Instance.PlaySound("Hits", transform.position);
        }
    }
}
