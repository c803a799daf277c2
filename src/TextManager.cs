/*
 * Shows a message in one text field that clears itself about 0.1 seconds after the last ChangeText
 * call, so callers must call ChangeText every frame to keep it visible.
 */
using TMPro;
using UnityEngine;

public class TextManager : MonoBehaviour
{
    [SerializeField] private TMP_Text editableText;
    public static TextManager Instance { get; private set; }
    private void Awake()
    {
        if (Instance != null)
        {
            Destroy(this.gameObject);
            return;
        }

        Instance = this;
    }
    // Start is called before the first frame update
    void Start()
    {
        if (editableText == null)
        {
            editableText = GetComponent<TMP_Text>();
        }

        editableText.text = "";
    }

    // Update is called once per frame
    void Update()
    {
        // The countdown runs until it reaches zero; after that the text is cleared on every frame.
        if (timer > 0)
        {
            timer -= Time.deltaTime;
            return;
        }

        editableText.text = "";
    }

    private float timer = 0.1f;

    public void ChangeText(string text)
    {
        timer = 0.1f;
        editableText.text = text;
    }
}
