/*
 * At Start, invokes onTrue when the stored int equals value and onFalse otherwise.
 */
using UnityEngine;
using UnityEngine.Events;

public class CheckPlayerPrefsVar : MonoBehaviour
{
    public string playerPrefsVar;
    public int value;

    [Space(20)]
    [SerializeField] private UnityEvent onTrue;
    [SerializeField] private UnityEvent onFalse;

    void Start()
    {
        // A missing key reads as 0, so value 0 matches an unset key.
        if (PlayerPrefs.GetInt(playerPrefsVar) == value)
        {
            onTrue?.Invoke();
        }
        else
        {
            onFalse?.Invoke();
        }
    }
}
