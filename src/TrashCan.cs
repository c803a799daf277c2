/*
 * Destroys listed items that touch the bin, playing a sound, and fires onAllDisposed when the list
 * is empty; that check runs on every collision, so later hits fire it again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class TrashCan : MonoBehaviour
{
    [SerializeField] private List<Item> disposableItems;
    [SerializeField] private UnityEvent onAllDisposed;

    void OnCollisionEnter(Collision collision)
    {
        if (collision.collider.TryGetComponent(out Item item) && disposableItems.Contains(item))
        {
            disposableItems.Remove(item);
            Destroy(item.gameObject);

            AudioManager.Instance.PlaySound("Trash");
        }

        if (disposableItems.Count == 0)
        {
            onAllDisposed?.Invoke();
        }
    }
}
