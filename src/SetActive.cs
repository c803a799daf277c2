/*
 * Runs the obj callback of each entry in activates according to its objectType. Trigger entries
 * react while the Player-tagged object is inside the trigger, TriggerEnter entries on each entry,
 * Reachable entries when the player aims at this collider and presses Special1, and Automatic
 * entries every frame. Every path goes through DoAll, which waits out the entry's timer, invokes
 * obj and, unless multipleUse is set, marks the entry as finished.
 */
using UnityEngine;

public class SetActive : MonoBehaviour
{
    [Header("Activate")]
    [SerializeField]
    private Activate[] activates;

    [SerializeField]
    private bool multipleUse;

    [Space(20)]
    [SerializeField]
    private Collider collider;

    [SerializeField]
    private string interactLocalizationKey = "interact";
    private string interactText = "Interact [E]";

    private bool oneReachable;

    void Start()
    {
        if (collider == null)
        {
            collider = GetComponent<Collider>();
        }

        // Replaces the default prompt with the localized text once the lookup calls back; until
        // then the default text is used.
        LocalizationCustom.GetString("Extra", interactLocalizationKey, delegate (string localizedText)
        {
            interactText = localizedText + " [E]";
        });
    }


    void Update()
    {
        for (int i = 0; i < activates.Length; ++i)
        {
            Activate activate = activates[i];
            if (activate.objectType == ObjectType.Trigger)
            {
                Trigger(activate);
            }
            else if (activate.objectType == ObjectType.Reachable)
            {
                oneReachable = true;
                Reachable(activate);
            }
            else if (activate.objectType == ObjectType.Automatic)
            {
                Automatic(activate);
            }
            else if (activate.objectType == ObjectType.TriggerEnter && activate.activated)
            {
                TriggerEnter(activate);
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        for (int i = 0; i < activates.Length; ++i)
        {
            Activate activate = activates[i];
            if (activate.objectType == ObjectType.Trigger)
            {
                if (other.gameObject.tag == "Player")
                {
                    activate.inReach = true;
                }
            }
            else if (activate.objectType == ObjectType.TriggerEnter)
            {
                if (other.gameObject.tag == "Player")
                {
                    TriggerEnter(activate);
                }
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        for (int i = 0; i < activates.Length; ++i)
        {
            Activate activate = activates[i];
            if (activate.objectType == ObjectType.Trigger)
            {
                if (other.gameObject.tag == "Player")
                {
                    activate.inReach = false; 
                }
            }
        }
    }

    private void Trigger(Activate activate)
    {
        // Either being in reach or an earlier activation passes this check, and activated is set
        // so the condition no longer depends on inReach.
        if (activate.inReach || activate.activated)
        {
            activate.activated = true;
            DoAll(activate);
        }
    }

    private void TriggerEnter(Activate activate)
    {
        // activated keeps Update calling this until the timer has run out and obj has run once.
        activate.activated = activate.timer > 0;
        DoAll(activate);
    }

    private void Reachable(Activate activate)
    {
        // The ray test decides reach afresh each frame, over 3 units, and the prompt appears only
        // while the entry has not finished.
        activate.inReach = PlayerRaycast.Instance.DetectWithRaycast(collider, 3f);
        if (activate.inReach && !activate.stopUpdate)
        {
            TextManager.Instance.ChangeText(interactText);
        }

        if ((activate.inReach && Input.GetButtonDown("Special1")) || activate.activated)
        {
            activate.activated = true;
            DoAll(activate);
        }
    }

    private void Automatic(Activate activate)
    {
            DoAll(activate);      
    }

    private void DoAll(Activate activate)
    {
        if (activate.stopUpdate)
        {
            return;
        }

        // timer delays the call: with a timer of 2, DoAll counts it down over about 2 seconds of
        // calls before obj runs. With multipleUse set, the call then repeats on every later DoAll.
        if (activate.timer > 0)
        {
            activate.timer -= Time.deltaTime;
            return;
        }

        activate.obj?.Invoke();

        if (!multipleUse)
        {
            activate.stopUpdate = true;
        }
    }
}
