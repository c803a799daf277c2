/*
 * Runs three small behaviours in the Engine host: TextManager's prompt, CheckPlayerPrefsVar
 * choosing between two UnityEvents by a saved int, and Accelerator scaling time while Tab is held.
 */
using UnityEngine;
using UnityEngine.Events;
using TMPro;
using Xunit;

// The prompt, the preference branch and the accelerator.
public class CoreTests : GameTest
{
    [Fact]
    public void PromptShowsTextAndClearsAfterTheLastCall()
    {
        TMP_Text text = null;
        TextManager manager = null;
        Engine.Build(() =>
        {
            text = Make<TextMeshProUGUI>("Prompt");
            manager = Engine.Set(text.gameObject.AddComponent<TextManager>(), "editableText", text);
        });
        Engine.Step();
        manager.ChangeText("Read [E]");
        Engine.Run(4);
        Assert.Equal("Read [E]", text.text);
        // A repeated call delays the clear. Eight steps after the first call the text is still
        // there, and it is gone three steps later.
        manager.ChangeText("Read [E]");
        Engine.Run(4);
        Assert.Equal("Read [E]", text.text);
        Engine.Run(3);
        Assert.Equal("", text.text);
    }

    [Theory]
    [InlineData(2, "true")]
    [InlineData(3, "false")]
    public void PreferenceBranchFollowsTheSavedInt(int saved, string expected)
    {
        // The int is saved before Build so the check made on the first step sees it. Only 2
        // matches the value and calls onTrue.
        PlayerPrefs.SetInt("CurrentDay", saved);
        string result = null;
        Engine.Build(() =>
        {
            var check = Make<CheckPlayerPrefsVar>();
            check.playerPrefsVar = "CurrentDay";
            check.value = 2;
            var onTrue = new UnityEvent();
            var onFalse = new UnityEvent();
            onTrue.AddListener(() => result = "true");
            onFalse.AddListener(() => result = "false");
            Engine.Set(check, "onTrue", onTrue);
            Engine.Set(check, "onFalse", onFalse);
        });
        Engine.Step();
        Assert.Equal(expected, result);
    }

    [Fact]
    public void TabSpeedsTimeUpUntilReleased()
    {
        Engine.Build(() => Make<Accelerator>());
        // Input.SetKey sets the key state that the next step reads.
        Input.SetKey(KeyCode.Tab, true);
        Engine.Step();
        Assert.Equal(3, Time.timeScale);
        Input.SetKey(KeyCode.Tab, false);
        Engine.Step();
        Assert.Equal(1, Time.timeScale);
    }
}
