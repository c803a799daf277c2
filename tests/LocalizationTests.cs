/*
 * Checks locale switching through LocaleSelector and string lookup through LocalizationCustom. Get
 * asks the Extra table for a key, steps one frame, and then reads what the callback stored.
 */
using UnityEngine;
using Xunit;

// Language (LocaleSelector, LocalizationCustom).
public class LocalizationTests : GameTest
{
    private static string Get(string key)
    {
        string text = null;
        LocalizationCustom.GetString("Extra", key, t => text = t);
        Engine.Step();
        return text;
    }

    [Fact]
    public void SavedLocaleAppliesAtStartAndRequestDuringSwitchIsDropped()
    {
        // Saved id 1 is applied at start, so the ChangeLocale(0) sent one frame later arrives
        // mid-switch and is dropped, leaving Spanish text and the saved id.
        PlayerPrefs.SetInt("LocaleId", 1);
        var selector = Make<LocaleSelector>();
        Engine.Step();
        selector.ChangeLocale(0);
        Engine.Run(3);
        Assert.Equal("Leer", Get("read"));
        Assert.Equal(1, PlayerPrefs.GetInt("LocaleId"));
    }

    [Fact]
    public void ChangeLocaleSwitchesPromptsAndSavesAndUnknownKeyGivesEmpty()
    {
        var selector = Make<LocaleSelector>();
        Engine.Run(3);
        Assert.Equal("Read", Get("read"));
        selector.ChangeLocale(1);
        Engine.Run(2);
        Assert.Equal("Interactuar", Get("interact"));
        Assert.Equal(1, PlayerPrefs.GetInt("LocaleId"));
        // An unknown key gives an empty string and logs an error line.
        Assert.Equal("", Get("no_such_key"));
        Assert.Contains(Engine.Log, line => line.StartsWith("Error"));
    }
}
