/*
 * Destroys listed items that touch the bin, playing a sound, and fires onAllDisposed once, when the
 * last listed item is disposed.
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

            if (disposableItems.Count == 0)
            {
                onAllDisposed?.Invoke();
            }
        }
    }
}
