/*
 * On a button click, writes both dropdowns' selected indices to a text field, or an error when the
 * placeholder dropdown's value is -1 or below.
 */
using UnityEngine;
using TMPro;

/// <summary>
/// Shows the values selected in two dropdowns.
/// </summary>
public class DropdownSample : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI text = null;

    [SerializeField]
    private TMP_Dropdown dropdownWithoutPlaceholder = null;

    [SerializeField]
    private TMP_Dropdown dropdownWithPlaceholder = null;


    public void OnButtonClick()
    {
        text.text = dropdownWithPlaceholder.value > -1 ? "Selected values:\n" + dropdownWithoutPlaceholder.value + " - " + dropdownWithPlaceholder.value : "Error: Please make a selection";
    }
}
