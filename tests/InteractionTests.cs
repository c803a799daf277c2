/*
 * Exercises the player's interactables: SetActive activators, Homework, Consume, Microwave,
 * TrashCan and Item. Scene builds a shared setup of the Rig player, an AudioManager with one clip
 * per sound name, and a TextMeshPro prompt driven by TextManager. It then runs two frames before
 * the test asserts. Box places objects as box colliders, Thrown adds a Rigidbody with a starting
 * velocity so items fly into a target, and Played finds the AudioManager source that played a
 * given clip.
 */
using System;
using Object = UnityEngine.Object;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

// Activators, homework, consume, microwave, trash can and items, with the player rig,
// an AudioManager and the prompt's TextManager in the scene.
public class InteractionTests : GameTest
{
    /// <summary>
    /// Set by Scene and read by tests to check which action text the player's aim shows.
    /// </summary>
    private TMP_Text prompt;

    private Player Scene(Action extra)
    {
        Player player = null;
        Engine.Build(() =>
        {
            player = Rig.Build();
            Make<AudioManager>().sounds = new[] { "Paper", "Microwave", "Trash", "Hits" }.Select(name =>
            {
                var sound = ScriptableObject.CreateInstance<Sound>();
                sound.soundName = name;
                // 44100 samples at 44100 Hz in one channel make a one-second clip, named after its
                // sound so Played can match it.
                sound.clip = new[] { AudioClip.Create(name, 44100, 1, 44100, false) };
                return sound;
            }).ToArray();
            prompt = Make<TextMeshProUGUI>("Prompt");
            // TextManager gets this prompt through its editableText field.
            Engine.Set(prompt.gameObject.AddComponent<TextManager>(), "editableText", prompt);
            extra();
        });
        Engine.Run(2);
        return player;
    }

    /// <summary>
    /// Only sources parented to AudioManager.Instance count, so a source on the object itself, like
    /// Consume's crunch, is ignored; the result is null when nothing matches.
    /// </summary>
    private static AudioSource Played(string clip) =>
        Object.FindObjectsOfType<AudioSource>().FirstOrDefault(s => s.clip.name == clip && s.transform.parent == AudioManager.Instance.transform);

    /// <summary>
    /// Wraps a counter action in a UnityEvent, so a test can see how many times a component invoked
    /// its event.
    /// </summary>
    private static UnityEvent On(Action action)
    {
        var e = new UnityEvent();
        e.AddListener(() => action());
        return e;
    }

    /// <summary>
    /// The collider is a cube of the given edge, 1 by default.
    /// </summary>
    private static T Box<T>(string name, Vector3 at, float size = 1) where T : Component
    {
        var go = new GameObject(name, typeof(BoxCollider));
        go.transform.position = at;
        go.GetComponent<BoxCollider>().size = Vector3.one * size;
        return go.AddComponent<T>();
    }

    private static Item Thrown(string name, Vector3 at, Vector3 velocity)
    {
        var item = Box<Item>(name, at, 0.2f);
        item.gameObject.AddComponent<Rigidbody>().velocity = velocity;
        return item;
    }

    /// <summary>
    /// Holds Special1 for a single frame; unlike the door test's Press, it runs no frames
    /// afterwards.
    /// </summary>
    private static void Press()
    {
        Input.SetButton("Special1", true);
        Engine.Step();
        Input.SetButton("Special1", false);
    }

    [Fact]
    public void ActivatorsFireByTypeAfterTheirTimers()
    {
        int trig = 0, enter = 0, repeat = 0, reach = 0, auto = 0, late = 0, reenter = 0;
        // Entry builds one Activate with a default timer of 0.1.
        Activate Entry(ObjectType type, Action action, float timer = 0.1f) => new Activate { objectType = type, obj = On(action), timer = timer };
        Player p = Scene(() =>
        {
            var zone = Box<SetActive>("Zone", new Vector3(0, 1, 10), 2);
            zone.GetComponent<Collider>().isTrigger = true;
            // This first SetActive is single-use and holds three entries: Trigger, an immediate
            // TriggerEnter and a TriggerEnter with a 0.5 timer.
            Engine.Set(zone, "activates", new[] { Entry(ObjectType.Trigger, () => trig++), Entry(ObjectType.TriggerEnter, () => enter++, 0), Entry(ObjectType.TriggerEnter, () => late++, 0.5f) });
            // A second SetActive on the same zone sets multipleUse, so its entries can fire again.
            var again = Engine.Set(zone.gameObject.AddComponent<SetActive>(), "multipleUse", true);
            Engine.Set(again, "activates", new[] { Entry(ObjectType.Trigger, () => repeat++, 0), Entry(ObjectType.TriggerEnter, () => reenter++, 0) });
            Engine.Set(Box<SetActive>("Switch", new Vector3(0, 1.7f, 2)), "activates", new[] { Entry(ObjectType.Reachable, () => reach++) });
            Engine.Set(Make<SetActive>("Auto"), "activates", new[] { Entry(ObjectType.Automatic, () => auto++) });
        });
        // The Switch sits in the player's aim, so the prompt shows the interact text without a
        // press.
        Assert.Equal("Interact [E]", prompt.text);
        Assert.Equal(0, auto);
        Engine.Run(10);
        // The Automatic entry has fired with no input, while the Reachable one waits for a press.
        Assert.Equal((1, 0), (auto, reach));
        Press();
        Engine.Run(10);
        Assert.Equal(1, reach);

        p.transform.position = new Vector3(0, 1, 10);
        Engine.Step();
        // One frame inside the zone fires both zero-timer TriggerEnter entries and the zero-timer
        // repeat once, while trig still waits on its 0.1 timer.
        Assert.Equal((0, 1, 1, 1), (trig, enter, repeat, reenter));
        Engine.Run(10);
        p.transform.position = Vector3.up;
        Engine.Run(10);
        // The multi-use Trigger has counted 21 over the frames since entry, the single-use Trigger
        // stayed at 1, and late has not fired yet.
        Assert.Equal((1, 1, 1, 1, 21, 0), (trig, enter, reach, auto, repeat, late));
        Engine.Run(10);
        p.transform.position = new Vector3(0, 1, 10);
        Engine.Run(10);
        // Re-entering fires the multi-use TriggerEnter again (2), while the single-use enter stays
        // at 1 and late has now fired once.
        Assert.Equal((1, 1, 1, 2), (trig, enter, late, reenter));
    }

    [Fact]
    public void HomeworkOpensTrimsLocksAndCompletesOnce()
    {
        Homework sheet = null;
        Canvas canvas = null;
        var fields = new[] { Make<TMP_InputField>("A"), Make<TMP_InputField>("B") };
        var marks = new[] { Make<Image>("MarkA"), Make<Image>("MarkB") };
        var tick = new Sprite();
        int completed = 0;
        Player p = Scene(() =>
        {
            sheet = Box<Homework>("Sheet", new Vector3(0, 1.7f, 2));
            canvas = Make<Canvas>("Sheet canvas");
            Engine.Set(sheet, "canvas", canvas);
            Engine.Set(sheet, "correctImage", tick);
            Engine.Set(sheet, "onCompleted", On(() => completed++));
            // Each question accepts a single answer string and has its own input field and mark.
            Engine.Set(sheet, "questions", new[] { "12", "7" }.Select((a, i) =>
                new Homework.Question { answers = new[] { a }, inputField = fields[i], correctIndicator = marks[i] }).ToArray());
            // Marks start hidden, so a shown mark means an answer was accepted.
            marks[0].enabled = marks[1].enabled = false;
        });
        Assert.False(canvas.enabled);
        Press();
        // Opening shows the sheet, freezes the player's body and plays the Paper sound.
        Assert.True(canvas.enabled && p.GetComponent<Rigidbody>().isKinematic && Played("Paper").isPlaying);

        fields[0].text = "12a";
        Engine.Step();
        // After one frame the extra character is cut back to the accepted answer, and only that
        // field is locked and marked with the tick sprite.
        Assert.Equal("12", fields[0].text);
        Assert.True(!fields[0].interactable && marks[0].enabled && marks[0].sprite == tick);
        Assert.True(fields[1].interactable && !marks[1].enabled && completed == 0);
        fields[1].text = "7";
        Engine.Run(5);
        // The second right answer completes the sheet, and the five frames that follow do not
        // raise the event again.
        Assert.Equal(1, completed);

        sheet.CloseHomework();
        // Closing hides the sheet and frees the player's body again.
        Assert.False(canvas.enabled || p.GetComponent<Rigidbody>().isKinematic);
    }

    [Fact]
    public void ConsumeFillsWhileHeldAndFiresOnce()
    {
        Consume food = null;
        AudioSource crunch = null;
        int eaten = 0;
        Scene(() =>
        {
            food = Box<Consume>("Food", new Vector3(0, 1.7f, 2));
            Engine.Set(food, "canvas", Make<Canvas>("Canvas", food.transform)); // the slider is left to be found
            Make<Slider>("Bar", food.GetComponentInChildren<Canvas>().transform);
            crunch = food.gameObject.AddComponent<AudioSource>();
            crunch.clip = AudioClip.Create("Crunch", 44100, 1, 44100, false);
            Engine.Set(food, "consumeSound", crunch);
            Engine.Set(food, "consumeTimer", 0.5f);
            Engine.Set(food, "onConsumed", On(() => eaten++));
        });
        Canvas canvas = food.GetComponentInChildren<Canvas>();
        Slider slider = food.GetComponentInChildren<Slider>();
        Assert.Equal("Eat [Left click]", prompt.text);
        // Holding Fire1 for ten frames fills 0.2 of the bar against the 0.5 consume timer, with
        // the bar canvas shown and the crunch playing.
        Input.SetButton("Fire1", true);
        Engine.Run(10);
        Assert.Equal(0.2f, slider.value, 3);
        Assert.True(canvas.enabled && crunch.isPlaying);
        Input.SetButton("Fire1", false);
        Engine.Step();
        // Letting go hides the bar and stops the crunch.
        Assert.False(canvas.enabled || crunch.isPlaying);
        Input.SetButton("Fire1", true);
        Engine.Run(12);
        Assert.False(food.consumed);
        Assert.InRange(crunch.time, 0.4f, 0.5f);
        Engine.Run(10);
        // Another ten held frames finish it: consumed is set, onConsumed fires once, and the bar
        // and sound are off.
        Assert.True(food.consumed && eaten == 1 && !canvas.enabled && !crunch.isPlaying);
    }

    [Fact]
    public void MicrowaveCooksListedItemsWithTheDoorShut()
    {
        Microwave oven = null;
        Door door = null;
        Item cake = null, soup = null, rock = null;
        int allCooked = 0;
        Scene(() =>
        {
            oven = Box<Microwave>("Microwave", new Vector3(5, 0.5f, 5));
            var plate = new GameObject("Plate").transform;
            plate.position = new Vector3(5, 0.2f, 5);
            door = Make<Door>("MicrowaveDoor");
            door.isOpen = true;
            // Cake and rock fly left toward the oven at x 5, while soup starts still.
            cake = Thrown("Cake", new Vector3(7, 0.5f, 4.7f), Vector3.left * 5);
            rock = Thrown("Rock", new Vector3(6, 0.5f, 5.3f), Vector3.left * 5);
            soup = Thrown("Soup", new Vector3(7, 0.5f, 5), Vector3.zero);
            // Only cake and soup are listed, so rock passes through untouched.
            Engine.Set(oven, "cookableItems", new System.Collections.Generic.List<Item> { cake, soup });
            Engine.Set(oven, "cookTime", 0.5f);
            Engine.Set(oven, "plateTransform", plate);
            Engine.Set(oven, "light", oven.gameObject.AddComponent<Light>());
            Engine.Set(oven, "microwaveDoor", door);
            Engine.Set(oven, "onAllItemsCooked", On(() => allCooked++));
        });
        var light = oven.GetComponent<Light>();
        Assert.False(light.enabled);
        Engine.Run(5);
        Assert.True(!rock.rb.isKinematic && door.isOpen && !light.enabled); // not listed: ignored
        soup.rb.velocity = Vector3.left * 5;
        Engine.Run(10);
        // A caught item snaps to the plate and turns kinematic, and the oven lights up and closes
        // and locks its door.
        Assert.Equal(new Vector3(5, 0.2f, 5), cake.transform.position);
        Assert.True(cake.rb.isKinematic && light.enabled && !door.isOpen && door.locked);
        AudioSource hum = Played("Microwave");
        // The hum loops and is fully 3D while cooking.
        Assert.True(hum.loop && hum.isPlaying && hum.spatialBlend == 1);
        Engine.Run(25);
        // After cookTime the cake is released, the light goes out and the door opens and unlocks;
        // the hum source has been destroyed, so it tests false.
        Assert.True(!cake.rb.isKinematic && !light.enabled && door.isOpen && !door.locked && !hum);
        Assert.True(allCooked == 0 && !soup.rb.isKinematic); // it went through while the door was shut

        // Sending soup back through with the door open cooks it, and since both listed items are
        // now done the event fires exactly once.
        soup.rb.velocity = Vector3.right * 5;
        Engine.Run(60);
        Assert.True(door.isOpen && !door.locked && !soup.rb.isKinematic);
        Assert.Equal(1, allCooked);
    }

    [Fact]
    public void TrashCanDestroysListedItemsThenReportsEmpty()
    {
        Item bottle = null, can = null;
        int emptied = 0;
        Scene(() =>
        {
            var bin = Box<TrashCan>("Bin", new Vector3(5, 0.5f, 5));
            bottle = Thrown("Bottle", new Vector3(6, 0.5f, 5), Vector3.left * 5);
            can = Thrown("Can", new Vector3(7, 0.5f, 5), Vector3.zero);
            Engine.Set(bin, "disposableItems", new System.Collections.Generic.List<Item> { bottle, can });
            Engine.Set(bin, "onAllDisposed", On(() => emptied++));
        });
        Engine.Run(5);
        // Destroyed objects test false, so the bottle is gone and Trash played while the unmoved
        // can remains, and the event has not fired yet.
        Assert.True(!bottle && Played("Trash").isPlaying && can && emptied == 0);
        can.rb.velocity = Vector3.left * 5;
        Engine.Run(20);
        // Disposing the last listed item fires onAllDisposed once.
        Assert.True(!can && emptied == 1);
        var rock = Thrown("Rock", Vector3.zero, Vector3.zero);
        // An unlisted rock thrown in twice survives and does not raise the event again.
        for (int i = 0; i < 2; i++)
        {
            rock.transform.position = new Vector3(7, 0.5f, 5);
            rock.GetComponent<Rigidbody>().velocity = Vector3.left * 5;
            Engine.Run(20);
        }
        Assert.True(rock && emptied == 1);
    }

    [Fact]
    public void ItemRemembersHoldsAndHitsAnythingButThePlayer()
    {
        Item ball = null;
        Player p = Scene(() =>
        {
            ball = Thrown("Ball", new Vector3(0, 1, 2), Vector3.zero);
            // With a delay of 0.2, wasHold should stay true for a short while after holding ends.
            Engine.Set(ball, "holdTimeDelay", 0.2f);
            new GameObject("Wall", typeof(BoxCollider)).transform.position = new Vector3(0, 1, -3);
        });
        Engine.Run(15);
        Assert.False(ball.wasHold);
        ball.holdingItem = true;
        Engine.Step();
        ball.holdingItem = false;
        Engine.Run(9);
        // One held frame leaves wasHold true nine frames later and false after three more.
        Assert.True(ball.wasHold);
        Engine.Run(3);
        Assert.False(ball.wasHold);

        // Untagged now, a player hit would sound: only the ignored collision keeps it quiet.
        p.tag = "Untagged";
        // Thrown back at 5, the ball passes the player and reaches the wall.
        ball.rb.velocity = Vector3.back * 5;
        Engine.Run(20);
        Assert.Null(Played("Hits"));
        Engine.Run(30);
        AudioSource hit = Played("Hits");
        Assert.True(hit.isPlaying && hit.spatialBlend == 1);
        // The hit sound is placed at the contact, near the wall's front face at z -2.5.
        Assert.Equal(-2.45f, hit.transform.position.z, 0.1f);
    }
}
