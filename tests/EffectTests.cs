using System.Linq;
using BrewedInk.CRT;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using Xunit;
using static MenuTests;

// Jobs 24 (monster), 26-30 (camera and effects), 34 (canvas scaler) and 35 (dropdown sample).
public class EffectTests : GameTest
{
    private static T At<T>(string name, Vector3 at, float size = 0.2f) where T : Component
    {
        var go = new GameObject(name, typeof(BoxCollider));
        go.transform.position = at;
        go.GetComponent<BoxCollider>().size = Vector3.one * size;
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    private static UnityEvent On(UnityAction call)
    {
        var e = new UnityEvent();
        e.AddListener(call);
        return e;
    }

    // The House around a monster (1x1x1 box, Animator) whose spots stand at the given points, spot i playing "S<i>".
    private static (House, MonsterAI, TMP_Text[]) Haunt(params Vector3[] spots)
    {
        House h = new House();
        h.audio.sounds = Sounds("Tense Violin", "Jumpscare").sounds;
        h.player.playerCamera.gameObject.AddComponent<CRTCameraBehaviour>();
        new GameObject("Fade", typeof(CanvasGroup)).AddComponent<FadeScreen>().GetComponent<CanvasGroup>().alpha = 0;
        var canvas = new GameObject("Warnings", typeof(RectTransform), typeof(Canvas));
        var texts = new TMP_Text[] { Make<TextMeshProUGUI>("W1", canvas.transform), Make<TextMeshProUGUI>("W2", canvas.transform) };
        var ai = At<BoxCollider>("Monster", Vector3.zero, 1).gameObject.AddComponent<MonsterAI>();
        ai.gameObject.AddComponent<Animator>();
        ai.warningTexts = texts;
        ai.canvasRect = (RectTransform)canvas.transform;
        Engine.Set(ai, "canvas", canvas.GetComponent<Canvas>());
        Engine.Set(ai, "sceneToLoad", "Morning");
        Engine.Set(ai, "transforms", spots.Select((p, i) => new MonsterAI.MonsterPos { transform = At<Transform>("Spot", p), animation = "S" + i }).ToArray());
        return (h, ai, texts);
    }

    [Fact]
    public void MonsterHidesOutOfSightThenAttacksWhenStaredAt()
    {
        bool loaded = false;
        Engine.RegisterScene("Morning", () => loaded = true);
        PlayerPrefs.SetInt("Respawned", 1);
        House h = null;
        MonsterAI ai = null;
        TMP_Text[] texts = null;
        Engine.Build(() => (h, ai, texts) = Haunt(new Vector3(0, 1.5f, -1.5f), new Vector3(0, 1.5f, 2.5f), new Vector3(0, 1.5f, -3), new Vector3(0, 1.5f, -6)));
        Transform monster = ai.transform;
        var animator = ai.GetComponent<Animator>();
        Engine.Set(ai, "transforms", ((MonsterAI.MonsterPos[])typeof(MonsterAI).GetField("transforms", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(ai)));
        Engine.Step();
        Assert.Equal(new Vector3(0, 1.5f, -3), monster.position);
        Assert.Equal(new[] { "S2" }, animator.played);
        Engine.Run(50);
        Assert.True(Vector3.Dot(monster.forward, Vector3.forward) > 0.99f);

        h.player.transform.rotation = Quaternion.Euler(0, 180, 0);
        Engine.Run(10);
        var warnings = new[] { "Don't look at it.", "Look away.", "It knows you're watching.", "Stop staring." };
        Assert.True(ai.GetComponentInChildren<Canvas>() == null);
        Assert.All(texts, t => Assert.True(t.text.Length > 0));
        Assert.True(Object.FindObjectsOfType<AudioSource>().Single(s => s.clip.name == "Tense Violin").loop);
        Assert.False(PauseMenu.Instance.disablePause);
        Engine.Run(110);
        Assert.True(PauseMenu.Instance.disablePause && h.player.GetComponent<Rigidbody>().isKinematic && Played("Jumpscare"));
        Assert.True(new Vector2(monster.position.x, monster.position.z).magnitude <= 1);
        Assert.Equal("Jumpscare", animator.played.Last());
        Engine.Run(250);
        CRTData crt = Object.FindObjectOfType<CRTCameraBehaviour>().data;
        Assert.Equal((0f, 0.5f, 5, 5, 1f), (Mathf.Round(crt.colorScans.greenChannelMultiplier * 100) / 100, Mathf.Round(crt.colorScans.redBlueChannelMultiplier * 100) / 100, crt.maxColorChannels.red, crt.maxColorChannels.green, Mathf.Round(crt.vignette * 100) / 100));
        Engine.Run(60);
        Assert.Equal(1, Object.FindObjectOfType<FadeScreen>().GetComponent<CanvasGroup>().alpha);
        Assert.False(loaded);
        Engine.Run(110);
        Assert.True(loaded && PlayerPrefs.GetInt("Respawned", 1) == 0);
    }
}
