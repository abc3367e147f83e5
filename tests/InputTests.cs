/*
 * Tests the fan menu, the list menu, the pause menu and both player controllers by feeding them
 * simulated keyboard, gamepad and mouse input. Keys presses each key for one frame, treating bare
 * names as keyboard keys, while Key holds a value until it is set again. Wire gives a menu its
 * chimes, a hidden fade image, the options and credits prefabs, and an EventSystem. FadesThenLoads
 * checks that the fade is half done at 0.5 s and that the named scene is active by about 1.05 s.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static UnityEngine.InputSystem.InputSystem;

public class InputTests : EngineTest
{
    const string K = "<Keyboard>/";
    int quits;

    /// <summary>
    /// The handler counts the Application.quitting events raised while this test runs.
    /// </summary>
    public InputTests() => Application.quitting += () => quits++;

    /// <summary>
    /// Paths that already start with a device such as "&lt;Gamepad&gt;/" pass through unchanged.
    /// </summary>
    static void Keys(params string[] keys) { foreach (var k in keys) Press(k[0] == '<' ? k : K + k); }
    static void Key(string k, float v = 1) => Set(K + k, v);
    static GameObject Child(Transform p, string n) { var g = new GameObject(n); g.transform.SetParent(p); return g; }
    static T Find<T>() where T : Object => Object.FindAnyObjectByType<T>();
    static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0, v.z);

    static GameObject Prefab<T>() where T : Component
    {
        var g = new GameObject("Prefab"); g.SetActive(false);
        // The options prefab needs its music and sfx sliders set, or the options menu it opens
        // would have none.
        if (g.AddComponent<T>() is OptionsUI o) { o.musicSlider = Spawn<Slider>("Music"); o.sfxSlider = Spawn<Slider>("Sfx"); }
        return g;
    }

    static void Wire(dynamic m, GameObject g)
    {
        m.selectionChime = g.AddComponent<AudioSource>();
        m.confirmationChime = g.AddComponent<AudioSource>();
        var fade = new GameObject("Fade"); fade.SetActive(false);
        m.fadeImage = fade.AddComponent<Image>();
        m.optionsMenuPrefab = Prefab<OptionsUI>();
        m.creditsPrefab = Prefab<CreditsUI>();
        Spawn<EventSystem>("EventSystem");
    }

    static void FadesThenLoads(Image fade, string scene)
    {
        SceneManager.Register(scene, () => { });
        EngineLoop.Run(0.5f);
        Assert.Equal(0.5f, fade.color.a, 1);
        EngineLoop.Run(0.55f);
        Assert.Equal(scene, SceneManager.GetActiveScene().name);
    }

    static FanMenuController Fan() => Spawn<FanMenuController>("Fan", f =>
    {
        // One text child is made for each MenuAction name. Lit expects four of them, with the
        // selected one at alpha 1 and the rest at 0.25, in child order.
        foreach (var n in System.Enum.GetNames(typeof(MenuAction))) Child(f.transform, n).AddComponent<TextMeshProUGUI>();
        f.totalItems = 4;
        Wire(f, f.gameObject);
    });

    static void Lit(FanMenuController f, int i) => Assert.Equal(Enumerable.Range(0, 4).Select(j => j == i ? 1f : .25f),
        f.GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.alpha));

    [Fact]
    public void FanMenuMovesClampedRunsTheEntryAndTurns()
    {
        var f = Fan();
        // Pressing w at the top stays at 0, s moves to entry 1, and space opens the options. The s
        // pressed while options are open is ignored, so entry 1 stays lit.
        Keys("w", "s", "space");
        var options = Find<OptionsUI>();
        Keys("s");
        Lit(f, 1);
        // Escape closes the options, downArrow moves to entry 2, the gamepad south button opens
        // the credits, and the s pressed during the credits is ignored.
        Keys("escape", "downArrow", "<Gamepad>/buttonSouth", "s");
        Assert.False(options);
        Lit(f, 2);
        Find<CreditsUI>().CloseMenu();
        // The second s is clamped at the last entry, and confirming it quits exactly once.
        Keys("s", "s", "space");
        Lit(f, 3);
        Assert.Equal(1, quits);
        Assert.Equal(5, f.selectionChime.played.Count);
        // With entry 3 selected, the wheel settles at 315 degrees on z within 1.5 s.
        EngineLoop.Run(1.5f);
        Assert.Equal(315f, f.transform.eulerAngles.z, 1);
        // Three up inputs from three different devices step back to entry 0. Holding space then
        // starts its fade and load.
        Keys("w", "<Gamepad>/dpad/up", "upArrow");
        Key("space");
        Lit(f, 0);
        FadesThenLoads(f.fadeImage, "LVL1");
    }

    static UIListMenu List() => Spawn<UIListMenu>("Menu", m =>
    {
        var list = Child(m.transform, "List").AddComponent<VerticalLayoutGroup>();
        m.masks = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            var item = Child(list.transform, "Item");
            item.AddComponent<TextMeshProUGUI>();
            item.AddComponent<UITextHoverHandler>().itemIndex = i;
            Child(item.transform, "ItemIndicator");
            Child(item.transform, "Back").AddComponent<Image>();
            m.masks[i] = new GameObject("Mask");
        }
        Wire(m, m.gameObject);
    });

    /// <summary>
    /// Only the selected row may show the gold colour, its indicator, its Back image and its mask,
    /// and every other row must be white with all three off.
    /// </summary>
    static void Selected(UIListMenu m, int sel)
    {
        ColorUtility.TryParseHtmlString("#E7CC8D", out var gold);
        for (int i = 0; i < 4; i++)
        {
            var t = m.listMenu.transform.GetChild(i);
            bool on = i == sel;
            Assert.Equal((on ? gold : Color.white, on, on, on),
                (t.GetComponent<TextMeshProUGUI>().color, t.Find("ItemIndicator").gameObject.activeSelf, t.GetComponentInChildren<Image>(true).enabled, m.masks[i].activeSelf));
        }
    }

    [Fact]
    public void ListMenuWrapsRunsTheEntryAndHoverOnlyHighlights()
    {
        var m = List();
        EngineLoop.Frame(1 / 60f);
        // upArrow from entry 0 wraps round to entry 3, and the next s wraps back to 0.
        Keys("upArrow");
        Selected(m, 3);
        Keys("s", "downArrow", "enter");
        var options = Find<OptionsUI>();
        // With the options open, navigation and enter are ignored, so the selection stays at 1 and
        // no second options menu appears.
        Keys("s", "enter");
        Selected(m, 1);
        Assert.Single(Object.FindObjectsByType<OptionsUI>(FindObjectsSortMode.None));
        // The gamepad east button closes the options, s and space open the credits, and the w and
        // enter pressed during the credits change nothing.
        Keys("<Gamepad>/buttonEast", "s", "space", "w", "enter");
        Assert.False(options);
        Selected(m, 2);
        Find<CreditsUI>().CloseMenu();
        Keys("s", "enter");
        Assert.Equal(1, quits);
        // Hovering over item 2 only moves the highlight and opens nothing. SetSelection ignores
        // the out-of-range 4 and -1.
        m.GetComponentsInChildren<UITextHoverHandler>()[2].OnPointerEnter(new PointerEventData(EventSystem.current));
        m.SetSelection(4);
        m.SetSelection(-1);
        Selected(m, 2);
        Assert.Null(Find<CreditsUI>());
        // After SetSelection(0), the fade and the load of LVL2 follow with no further key.
        m.SetSelection(0);
        Selected(m, 0);
        FadesThenLoads(m.fadeImage, "LVL2");
    }

    static PauseMenu Pause() => Spawn<PauseMenu>("Pause", p =>
    {
        p.mainPausePanel = new GameObject("Main");
        p.optionsSubPanel = new GameObject("Options");
        p.volumeSlider = Spawn<Slider>("Volume");
        p.audioSource = p.gameObject.AddComponent<AudioSource>();
        p.clickSound = new AudioClip();
        p.mainMixer = Resources.Load<AudioMixer>("Master");
    });

    [Fact]
    public void EscapePausesAndResumesPanelsSwapVolumeInDb()
    {
        var p = Pause();
        var main = p.mainPausePanel;
        Cursor.visible = false; Cursor.lockState = CursorLockMode.Locked;
        EngineLoop.Frame(0.1f);
        // Setting escape alone, before any frame runs, already stops time and frees the cursor.
        // The panel opens at 0.8 scale.
        Key("escape");
        Assert.True(Time.timeScale == 0 && Cursor.visible && Cursor.lockState == CursorLockMode.None);
        Assert.True(main.activeSelf && main.transform.localScale.x == 0.8f);
        Key("escape", 0);
        // The panel grows to full scale over 0.5 s even though time is stopped, so Time.time stays
        // at 0.1.
        EngineLoop.Run(0.5f);
        Assert.Equal((1f, 0.1f), (main.transform.localScale.x, Time.time));
        p.OpenOptions();
        Assert.True(p.optionsSubPanel.activeSelf && !main.activeSelf);
        p.CloseOptions();
        Assert.True(main.activeSelf && !p.optionsSubPanel.activeSelf);
        p.OpenOptions();
        // Escape from inside the options resumes the game, closes both panels and locks the cursor
        // again.
        Keys("escape");
        Assert.True(Time.timeScale == 1 && !Cursor.visible && Cursor.lockState == CursorLockMode.Locked);
        Assert.False(main.activeSelf || p.optionsSubPanel.activeSelf);
        p.volumeSlider.value = 0.5f;
        p.mainMixer.GetFloat("MasterVol", out float half);
        p.volumeSlider.value = 0f;
        p.mainMixer.GetFloat("MasterVol", out float none);
        // The volume is set in decibels as 20·log10 of the slider value, so 0.5 gives −6.02. A
        // zero slider maps to −80 instead of minus infinity.
        Assert.Equal(-6.02f, half, 2);
        Assert.Equal(-80f, none, 3);
        p.QuitGame();
        Assert.Equal(1, quits);
        // The click sound has played four times by now.
        Assert.Equal(4, p.audioSource.played.Count(c => c == p.clickSound));
    }

    static PlayerMovement Walker() => Spawn<PlayerMovement>("Player", p =>
    {
        p.playerCamera = Child(p.transform, "Camera").AddComponent<Camera>();
        p.playerCamera.transform.localPosition = new Vector3(0, 1.6f, 0);
    });

    [Fact]
    public void MouseTurnsWasdPushesAlongTheViewALockStops()
    {
        var p = Walker();
        var rb = p.GetComponent<Rigidbody>();
        var cam = p.playerCamera.transform;
        Set("<Mouse>/delta", new Vector2(100, -300));
        EngineLoop.Run(0.3f);
        Set("<Mouse>/delta", Vector2.zero);
        EngineLoop.Run(0.5f);
        // A yaw between 20 and 340 means the mouse turned the body by at least 20 degrees. The
        // upward pitch is clamped at 85.
        Assert.InRange(p.transform.eulerAngles.y, 20f, 340f);
        Assert.Equal(85f, cam.localEulerAngles.x, 2);
        var rest = new Vector3(0, 1.6f, 0);
        Key("w");
        EngineLoop.Run(2);
        // Push 8*(4 - v) meets drag 5*v at 32/13, along the flat view.
        Assert.InRange(Vector3.Distance(Flat(rb.linearVelocity), p.transform.forward * 32 / 13), 0, 0.02f);
        // While walking, the camera bobs away from its rest height by at most 0.06.
        Assert.InRange(Vector3.Distance(rest, cam.localPosition), 0.001f, 0.06f);
        Key("leftShift");
        EngineLoop.Run(2);
        // With the same push and drag, a sprint target of 7 balances at 8·7/13 = 56/13.
        Assert.Equal(56f / 13, Flat(rb.linearVelocity).magnitude, 2);
        Key("w", 0);
        EngineLoop.Run(3);
        // Once the player stops, the camera eases back to its rest position.
        Assert.InRange(Vector3.Distance(rest, cam.localPosition), 0, 0.001f);
        var turn = p.transform.rotation;
        rb.linearVelocity = Vector3.one;
        // canMove is static, so the finally block restores it and later tests do not start locked.
        PlayerMovement.canMove = false;
        try
        {
            Key("d");
            Set("<Mouse>/delta", new Vector2(50, 50));
            EngineLoop.Run(0.5f);
            // While locked, the horizontal speed is zeroed and mouse turning is ignored, but
            // gravity still pulls the body down.
            Assert.Equal(Vector3.zero, Flat(rb.linearVelocity));
            Assert.True(rb.linearVelocity.y < -1);
            Assert.Equal(turn, p.transform.rotation);
        }
        finally { PlayerMovement.canMove = true; }
    }

    static Sprite[] Frames() => new[] { new Sprite(), new Sprite() };

    static Player2D Runner() => Spawn<Player2D>("Player", p =>
    {
        p.characterSprite = Child(p.transform, "Sprite");
        p.characterSprite.AddComponent<SpriteRenderer>();
        var s = p.characterSprite.AddComponent<SpriteMovement>();
        s.upSprites = Frames(); s.downSprites = Frames(); s.leftSprites = Frames(); s.rightSprites = Frames();
        p.animator = p.gameObject.AddComponent<Animator>();
        p.walkAudio = p.gameObject.AddComponent<AudioSource>();
    });

    static Sprite Hold(SpriteMovement s, string key, int steps)
    {
        Key(key);
        // Each step is a 0.02 s frame, and the key is released before the current sprite is read
        // back.
        for (int i = 0; i < steps; i++) EngineLoop.Frame(0.02f);
        Key(key, 0);
        return s.GetComponent<SpriteRenderer>().sprite;
    }

    [Fact]
    public void WasdMovesFlipsAnimatesSoundsAndStepsTheSprite()
    {
        var p = Runner();
        var s = p.GetComponentInChildren<SpriteMovement>();
        var a = p.walkAudio;
        var flip = p.characterSprite.transform;
        bool Is(string n) => p.animator.GetBool(n);
        // After seven frames no sprite has been set yet, and the eighth frame shows
        // rightSprites[1]. Moving left flips the sprite to −1 scale and walks at 5.
        Assert.Null(Hold(s, "a", 7));
        Assert.Same(s.rightSprites[1], Hold(s, "a", 1));
        Assert.Equal(new Vector3(-5, 0, 0), Flat(p.rb.linearVelocity));
        Assert.True(p.rb.linearVelocity.y < -1 && flip.localScale.x == -1);
        Assert.True(Is("IsWalking") && !Is("IsSprinting") && a.isPlaying && a.pitch == 1);
        Key("leftShift");
        // Sprinting raises the speed to 8 and the audio pitch to 1.3. Moving right with d shows
        // leftSprites at +1 scale, and the walk audio was started only once.
        Assert.Same(s.upSprites[0], Hold(s, "w", 8));
        Assert.Equal(new Vector3(0, 0, 8), Flat(p.rb.linearVelocity));
        Assert.True(Is("IsSprinting") && a.pitch == 1.3f && flip.localScale.x == -1);
        Assert.Same(s.leftSprites[1], Hold(s, "d", 8));
        Assert.True(flip.localScale.x == 1 && a.played.Count == 1);
        // Once the body stops, the sprite returns to frame 0 and the walk sound and animations
        // stop.
        p.rb.useGravity = false; p.rb.linearVelocity = Vector3.zero;
        EngineLoop.Frame(0.02f);
        Assert.Same(s.leftSprites[0], s.GetComponent<SpriteRenderer>().sprite);
        Assert.False(a.isPlaying || Is("IsWalking") || Is("IsSprinting"));
        Key("s");
        EngineLoop.Frame(0.02f);
        // Locking movement zeroes the velocity even with s held. After unlocking, the velocity is
        // still zero 0.1 s later while s stays set.
        p.canMove = false;
        EngineLoop.Frame(0.02f);
        Assert.Equal(Vector3.zero, p.rb.linearVelocity);
        Assert.False(a.isPlaying || Is("IsWalking"));
        p.canMove = true;
        EngineLoop.Run(0.1f);
        Assert.Equal(Vector3.zero, p.rb.linearVelocity);
    }
}
