/*
 * Cooks listed items. An item that hits the microwave while its door is open, isn't kinematic and
 * is still in cookableItems is taken off the list and handed to a coroutine. The coroutine locks
 * the door shut, sets the item on the plate and spins it for cookTime seconds with the light and a
 * looped sound, then releases everything. When an item finishes and the list is empty,
 * onAllItemsCooked fires.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class Microwave : MonoBehaviour
{
    [SerializeField] private List<Item> cookableItems = new List<Item>();

    [Space(15)]
    [SerializeField] private float cookTime = 20;
    [SerializeField] private float rotationSpeed = 1;

    [SerializeField] private Transform plateTransform;
    [SerializeField] private Light light;
    [SerializeField] private Door microwaveDoor;

    [Space(15)]
    [SerializeField] private UnityEvent onAllItemsCooked;

    private void Start()
    {
        light.enabled = false;
    }

    private void OnCollisionEnter(Collision other)
    {
        if (microwaveDoor.isOpen)
        {
            if (other.gameObject.TryGetComponent(out  Item item))
            {
                // Making the item kinematic at once means further contacts during cooking fail
                // this check, and removing it from the list keeps it from being cooked twice.
                if (!item.rb.isKinematic && cookableItems.Contains(item))
                {
                    item.rb.isKinematic = true;
                    StartCoroutine(MicrowaveAnimation(item));
                    cookableItems.Remove(item);
                }
            }
        }
    }

    private IEnumerator MicrowaveAnimation(Item item)
    {
        AudioManager.Instance.PlaySoundLooped("Microwave", this, transform.position);

        light.enabled = true;
        microwaveDoor.CloseDoor(1.5f);
        microwaveDoor.locked = true;
        // Disabling the Item component halts its Update, so its hold flags keep their values while
        // it cooks.
        item.enabled = false;

        item.transform.position = plateTransform.position;
        item.transform.rotation = plateTransform.rotation;

        float time = cookTime;
        while (time > 0)
        {
            time -= Time.deltaTime;
            // Spins about Y at rotationSpeed degrees per second, e.g. 1 * 20 s gives 20 degrees
            // over a default cook.
            Vector3 newRotation = new Vector3(item.transform.eulerAngles.x, item.transform.eulerAngles.y + rotationSpeed * Time.deltaTime, item.transform.eulerAngles.z);
            item.transform.rotation = Quaternion.Euler(newRotation);
            yield return null;
        }
        light.enabled = false;
        item.rb.isKinematic = false;
        item.enabled = true;
        microwaveDoor.OpenDoor(1.5f);
        microwaveDoor.locked = false;
        AudioManager.Instance.StopSound("Microwave", this);

        // The count is checked as each item finishes, so the event waits until the cook of the
        // last removed item has ended.
        if (cookableItems.Count == 0)
        {
            onAllItemsCooked?.Invoke();
        }
    }
}
