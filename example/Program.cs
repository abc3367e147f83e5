// The start: the host's part of the game on the engine stand-in. It registers a builder for each
// scene the scripts load (the objects that scene would hold, blank placeholders for the art),
// loads MainMenu and plays one scripted session through the input controls, printing what the
// scripts log and a line of state after each step.
using System;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

/// <summary>
/// Main runs the session as one straight sequence. Input changes only through InputSystem.Set, in
/// Press and HoldUntil, and time passes only through EngineLoop.Frame and EngineLoop.Run, so the
/// order of calls below is the order in which things happen.
/// </summary>
static class Program
{
    /// <summary>
    /// Layer index given to each pickup and dial. PlayerInteraction2D and PlayerInteraction get the
    /// matching mask 1 &lt;&lt; 6 = 64, so the layer and both masks must change together.
    /// </summary>
    const int InteractableLayer = 6;

    static void Main()
    {
        // A fixed seed makes every UnityEngine.Random draw, such as the offsets of a position
        // shake, repeat from run to run, so the printed lines repeat too.
        Random.InitState(7);
        // These names are the ones compared with GetActiveScene().name further down: "LVL1" when
        // walking into the portal, "LVL2" in the spike loop.
        SceneManager.Register("MainMenu", MainMenu);
        SceneManager.Register("LVL1", Level1);
        SceneManager.Register("LVL2", Level2);
        SceneManager.Register("GameOver", GameOver);
        // Printing on quitting makes a quit show up in the printed session.
        Application.quitting += () => Console.WriteLine("(the game quits)");

        SceneManager.LoadScene("MainMenu");
        // Half a second of frames passes before the first key, so whatever the menu does on load
        // runs ahead of the input.
        EngineLoop.Run(0.5f);
        Step("main menu");
        // MenuAction orders the entries Start, Options, Credits, Quit. S then Space aim at the
        // second entry, and the OptionsUI count printed next shows whether an options menu opened.
        Press("<Keyboard>/s");
        Press("<Keyboard>/space");
        Step("options opened", $"options menus open: {Object.FindObjectsByType<OptionsUI>(FindObjectsSortMode.None).Length}");
        // Escape, then W back toward Start and Space. The 1.2 s run that follows gives the scene
        // change time to happen before the state line.
        Press("<Keyboard>/escape");
        Press("<Keyboard>/w");
        Press("<Keyboard>/space");
        EngineLoop.Run(1.2f);
        Step("start pressed");

        // Objects are found by the names the scene builders give them. Renaming "Player2D",
        // "Player", "Enemy", "LockDoor" or the others makes GameObject.Find return null, and the
        // member access after it throws.
        var player2D = GameObject.Find("Player2D").transform;
        // The mask pickup sits at x 3 and the fan pickup at x 6 (see Level1). Stopping at x 1.5
        // and x 4.5 leaves the player 1.5 units short of each before E is pressed.
        HoldUntil("<Keyboard>/d", () => player2D.position.x >= 1.5f);
        Press("<Keyboard>/e");
        Step("mask picked up", $"player x {player2D.position.x:F1}, has mask {GameManager.inst.hasMask}");
        HoldUntil("<Keyboard>/d", () => player2D.position.x >= 4.5f);
        Press("<Keyboard>/e");
        Step("fan picked up", $"player x {player2D.position.x:F1}, has fan {GameManager.inst.hasFan}");
        // The portal trigger spans x 8.5 to 9.5. D stays held until the active scene is no longer
        // LVL1, or for at most 300 frames.
        HoldUntil("<Keyboard>/d", () => SceneManager.GetActiveScene().name != "LVL1");
        EngineLoop.Run(0.5f);
        Step("walked into the portal");

        var body = GameObject.Find("Player").transform;
        // Dial0 stands at x 0 and Dial1 at x 1.2, and the lock's solution is {2, 1]. Two E presses
        // come from the start position at x 0, then one more after walking to x 0.8 or beyond. The
        // printed digits show where each dial ended.
        Press("<Keyboard>/e");
        Press("<Keyboard>/e");
        HoldUntil("<Keyboard>/d", () => body.position.x >= 0.8f);
        EngineLoop.Run(0.5f);
        Press("<Keyboard>/e");
        // Four seconds pass before LockDoor's height is read, so anything the lock starts has time
        // to play out; the door begins at y 1.
        EngineLoop.Run(4f);
        Step("combination dialled", $"dials {Digit("Dial0")} {Digit("Dial1")}, lock door y {Y("LockDoor"):F1}");

        // objectsToSee[0] is the PuzzleCube from Level2. It starts at (3, 3, 3), above the plate's
        // snap point at (3, 0.5, 3).
        var cube = body.GetComponent<Mask1>().objectsToSee[0].transform;
        // Q turns the mask on and two seconds pass. The second Q turns it off again before the fan
        // is used.
        Press("<Keyboard>/q");
        EngineLoop.Run(2f);
        Step("mask on", $"cube at {cube.position}, plate door y {Y("PlateDoor"):F1}");
        Press("<Keyboard>/q");

        // The enemy starts at (-4, 0, 0), within the FanZone trigger, whose 12-unit box reaches 6
        // units either side of the player.
        var enemy = GameObject.Find("Enemy").transform;
        float before = Vector3.Distance(enemy.position, body.position);
        Press("<Mouse>/leftButton");
        EngineLoop.Run(1f);
        Step("fan swung", $"enemy {before:F1} m away, then {Vector3.Distance(enemy.position, body.position):F1} m");

        // Escape pauses and a second Escape resumes. Each state line prints Time.timeScale and
        // Cursor.visible right after its press.
        Press("<Keyboard>/escape");
        Step("paused", $"time scale {Time.timeScale}, cursor visible {Cursor.visible}");
        Press("<Keyboard>/escape");
        Step("resumed", $"time scale {Time.timeScale}, cursor visible {Cursor.visible}");

        // Each pass walks the player south into the spikes and back north. The loop ends only when
        // the active scene stops being LVL2.
        while (SceneManager.GetActiveScene().name == "LVL2")
        {
            // The Spikes trigger is centred at z -3 with depth 1.5, so it spans z -3.75 to -2.25,
            // and z < -2.2 takes the player's centre past its near face. !body uses
            // UnityEngine.Object's bool conversion, which turns false once the player object is
            // destroyed.
            HoldUntil("<Keyboard>/s", () => body.position.z < -2.2f || !body);
            // Walking back to z > -1.2 leaves the trigger, so the next pass enters it again.
            HoldUntil("<Keyboard>/w", () => body.position.z > -1.2f || !body);
            Step("walked through the spikes");
        }
        // 0.2 s of frames pass before the state line and before TryAgain is looked up by the name
        // GameOverButton gave it.
        EngineLoop.Run(0.2f);
        Step("game over");
        // The Button's onClick is invoked directly, since no input control in the session is
        // pressed for it.
        GameObject.Find("TryAgain").GetComponent<Button>().onClick.Invoke();
        EngineLoop.Run(0.2f);
        Step("tried again");
    }

    /// <summary>
    /// gm is tested with UnityEngine.Object's bool conversion. While GameManager.inst is null or
    /// destroyed, only the scene name and the extra text are printed.
    /// </summary>
    static void Step(string what, string moved = "")
    {
        var gm = GameManager.inst;
        Console.WriteLine($"== {what}: scene {SceneManager.GetActiveScene().name}"
            + (gm ? $", health {gm.currentHealth}, stamina {gm.currentMaskStamina:F0}, fan {(gm.fanCharged ? "charged" : "empty")}" : "")
            + (moved == "" ? "" : ", " + moved));
    }

    /// <summary>
    /// InputSystem.Set notifies the enabled actions at once, so performed fires inside the first
    /// Set and canceled inside the second. The 1/60 s frame after each Set lets per-frame code see
    /// the control held and then released.
    /// </summary>
    static void Press(string control)
    {
        InputSystem.Set(control, 1f);
        EngineLoop.Frame(1f / 60f);
        InputSystem.Set(control, 0f);
        EngineLoop.Frame(1f / 60f);
    }

    /// <summary>
    /// done is checked before every frame, so a condition that is already true holds the control
    /// for no frame at all. Otherwise the hold stops after 300 frames (5 s at 1/60 s), whether or
    /// not done became true, then releases and runs one more frame.
    /// </summary>
    static void HoldUntil(string control, Func<bool> done)
    {
        InputSystem.Set(control, 1f);
        for (int i = 0; i < 300 && !done(); i++) EngineLoop.Frame(1f / 60f);
        InputSystem.Set(control, 0f);
        EngineLoop.Frame(1f / 60f);
    }

    static float Y(string name) => GameObject.Find(name).transform.position.y;
    static string Digit(string name) => GameObject.Find(name).GetComponent<ComboButton>().currentValue.ToString();

    /// <summary>An object as a scene holds it: inactive while its component's fields are set.</summary>
    static T Spawn<T>(string name, Action<T> setup = null, Transform parent = null) where T : Component
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent);
        // localPosition is reset after parenting, so a child starts at its parent's origin and a
        // root object starts at world zero.
        go.transform.localPosition = Vector3.zero;
        // Components added to an inactive object run no Awake or OnEnable until it is activated.
        // Each component therefore starts up with the values setup assigned.
        go.SetActive(false);
        var c = go.AddComponent<T>();
        setup?.Invoke(c);
        // Activation is where the component's start-up runs, so start-ups happen in the order of
        // the Spawn calls.
        go.SetActive(true);
        return c;
    }

    static GameObject Prefab(string name)
    {
        var go = new GameObject(name);
        // The object is left inactive and never activated here, so its components wait for
        // whatever clones or activates it. MainMenu hands these objects to FanMenuController.
        go.SetActive(false);
        return go;
    }

    static void Trigger(Component c, Vector3 size)
    {
        // The box is centred on the object and sized in its local units, so half of each size is
        // the reach on that axis; size 12 reaches 6 units each way.
        var box = c.gameObject.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = size;
    }

    /// <summary>
    /// Two empty sprites per direction, so each of SpriteMovement's four arrays holds more than one
    /// frame.
    /// </summary>
    static Sprite[] Frames() => new[] { new Sprite(), new Sprite() };

    static void Hud()
    {
        // The HUD objects are created and active before GameManager is spawned last. Both levels
        // call Hud first, so every other object in a level is spawned after GameManager.
        Spawn<Slider>("MaskStaminaBar");
        Spawn<Image>("FanIcon");
        for (int i = 1; i <= 3; i++) Spawn<Image>("Vita" + i);
        Spawn<GameManager>("GameManager", g => { g.fanFullSprite = new Sprite(); g.fanEmptySprite = new Sprite(); });
    }

    static void MainMenu()
    {
        Spawn<EventSystem>("EventSystem");
        var options = Prefab("OptionsMenu");
        // OptionsUI is added while OptionsMenu is inactive, so it does not start up here.
        var ui = options.AddComponent<OptionsUI>();
        ui.musicSlider = Spawn<Slider>("MusicSlider", null, options.transform);
        ui.sfxSlider = Spawn<Slider>("SFXSlider", null, options.transform);
        ui.firstObjectFocus = ui.musicSlider.gameObject;
        // One AudioSource serves as both chimes.
        ui.selectionChime = ui.confirmationChime = options.AddComponent<AudioSource>();
        var credits = Prefab("Credits");
        credits.AddComponent<CreditsUI>();
        Spawn<FanMenuController>("FanMenu", f =>
        {
            // One label per MenuAction name, made children of FanMenu in the enum's order.
            foreach (var label in Enum.GetNames(typeof(MenuAction))) Spawn<TextMeshProUGUI>(label, t => t.text = label, f.transform);
            // Four matches the four MenuAction names, and the two must stay equal if the enum
            // changes.
            f.totalItems = 4;
            f.selectionChime = f.confirmationChime = f.gameObject.AddComponent<AudioSource>();
            // The fade image starts fully transparent (alpha 0).
            f.fadeImage = Spawn<Image>("Fade", i => i.color = new Color(0, 0, 0, 0));
            f.optionsMenuPrefab = options;
            f.creditsPrefab = credits;
        });
    }

    static void Level1()
    {
        Hud();
        Spawn<FakeInventory>("Inventory", i => i.notificationText = Spawn<TextMeshProUGUI>("Notice"));
        Spawn<Player2D>("Player2D", p =>
        {
            p.tag = "Player";
            // GetComponent<Rigidbody>() expects a Rigidbody to be on the object already once
            // Player2D is added; gravity is turned off on it.
            p.GetComponent<Rigidbody>().useGravity = false;
            p.gameObject.AddComponent<BoxCollider>();
            p.animator = p.gameObject.AddComponent<Animator>();
            p.walkAudio = p.gameObject.AddComponent<AudioSource>();
            p.characterSprite = Spawn<SpriteRenderer>("Sprite", null, p.transform).gameObject;
            var frames = p.characterSprite.AddComponent<SpriteMovement>();
            (frames.upSprites, frames.downSprites, frames.leftSprites, frames.rightSprites) = (Frames(), Frames(), Frames(), Frames());
            var reach = p.gameObject.AddComponent<PlayerInteraction2D>();
            // Mask 64, the bit for InteractableLayer, which the pickups are placed on.
            reach.interactionLayer = 1 << InteractableLayer;
            reach.characterSprite = p.characterSprite.transform;
        });
        Pickup("MaskPickup", PickupItem.ItemType.Maschera, "Maschera", 3f);
        Pickup("FanPickup", PickupItem.ItemType.Ventaglio, "Ventaglio", 6f);
        Spawn<PortalController>("Portal", p =>
        {
            // The trigger is 1 unit wide on x, so it covers x 8.5 to 9.5.
            p.transform.position = new Vector3(9f, 0f, 0f);
            Trigger(p, new Vector3(1f, 2f, 2f));
        });
    }

    static void Pickup(string name, PickupItem.ItemType type, string label, float x) => Spawn<PickupItem>(name, p =>
    {
        p.tipoOggetto = type;
        p.nomeDaVisualizzare = label;
        // Layer 6 plus a BoxCollider, at y 1 and z 0, with x from the caller: 3 for the mask and 6
        // for the fan.
        p.gameObject.layer = InteractableLayer;
        p.gameObject.AddComponent<BoxCollider>();
        p.transform.position = new Vector3(x, 1f, 0f);
    });

    static void Level2()
    {
        Hud();
        // Each Volume's profile gets one override: a Vignette on the one handed to Mask1, a
        // DepthOfField on the one handed to CombinationLock.
        var maskVolume = Spawn<Volume>("MaskVolume", v => v.profile.Add<Vignette>());
        var globalVolume = Spawn<Volume>("GlobalVolume", v => v.profile.Add<DepthOfField>());
        var cube = Spawn<PuzzleObject>("PuzzleCube", c =>
        {
            // IDs pair objects. The cube's objectID 2 goes with plateID 2 and PlateDoor's doorID
            // 2; the lock's targetDoorID 1 goes with LockDoor's doorID 1.
            c.objectID = 2;
            c.tag = "Object";
            c.transform.position = new Vector3(3f, 3f, 3f);
            c.gameObject.AddComponent<BoxCollider>();
            c.gameObject.AddComponent<Rigidbody>();
            c.gameObject.AddComponent<MeshFilter>().sharedMesh = new Mesh();
            c.gameObject.AddComponent<MeshRenderer>();
        }).gameObject;
        var player = Spawn<PlayerMovement>("Player", p =>
        {
            p.tag = "Player";
            p.GetComponent<Rigidbody>().useGravity = false;
            p.gameObject.AddComponent<BoxCollider>();
            // The camera is a child of the player at eye height 1.6, the same height as the dials
            // and the lock's view point.
            p.playerCamera = Spawn<Camera>("Main Camera", c =>
            {
                c.tag = "MainCamera";
                c.transform.localPosition = new Vector3(0f, 1.6f, 0f);
            }, p.transform);
            var look = p.gameObject.AddComponent<PlayerInteraction>();
            look.playerCamera = p.playerCamera;
            look.interactionLayer = 1 << InteractableLayer;
            look.crosshairImage = Spawn<Image>("Crosshair");
            var mask = p.gameObject.AddComponent<Mask1>();
            mask.maskVolume = maskVolume;
            mask.neonOutlineMaterial = new Material((Material)null);
            mask.objectsToSee = new[] { cube };
            mask.mask3DModel = Spawn<MeshRenderer>("MaskModel", null, p.playerCamera.transform).gameObject;
            // FanZone is a child of the player with a 12 by 4 by 12 trigger, so it reaches 6 units
            // around the player on x and z.
            Spawn<Ventaglio>("FanZone", v =>
            {
                Trigger(v, new Vector3(12f, 4f, 12f));
                v.scannerRenderer = v.gameObject.AddComponent<MeshRenderer>();
                v.fanModel = Spawn<MeshRenderer>("FanModel", null, v.transform).gameObject;
            }, p.transform);
        });
        Spawn<PauseMenu>("PauseMenu", m =>
        {
            (m.mainPausePanel, m.optionsSubPanel) = (Spawn<Image>("PausePanel").gameObject, Spawn<Image>("PauseOptions").gameObject);
            // The options sub-panel starts hidden, and only the main pause panel is active.
            m.optionsSubPanel.SetActive(false);
            m.mainMixer = Resources.Load<AudioMixer>("Master");
            m.audioSource = m.gameObject.AddComponent<AudioSource>();
        });

        Spawn<CombinationLock>("Lock", l =>
        {
            l.transform.position = new Vector3(0.6f, 2.4f, 2.5f);
            l.targetDoorID = 1;
            l.solution = new[] { 2, 1 };
            l.audioSource = l.gameObject.AddComponent<AudioSource>();
            l.successSound = new AudioClip();
            l.chiusura = new GameObject("Latch").transform;
            l.cameraViewPoint = new GameObject("LockView").transform;
            l.cameraViewPoint.position = new Vector3(0.6f, 1.6f, 1f);
            l.globalVolume = globalVolume;
            // Dials with buttonIndex 0 and 1, at x 0 and x 1.2.
            l.buttons = new[] { Dial(l, 0, 0f), Dial(l, 1, 1.2f) };
        });
        Door("LockDoor", 1, new Vector3(0.6f, 1f, 4f));
        Spawn<PressurePlate>("Plate", p =>
        {
            p.plateID = 2;
            p.transform.position = new Vector3(3f, 0f, 3f);
            Trigger(p, new Vector3(2f, 0.5f, 2f));
            // The snap point is half a unit above the plate's centre.
            p.snapPoint = new GameObject("SnapPoint").transform;
            p.snapPoint.position = new Vector3(3f, 0.5f, 3f);
            p.ghostVisual = Spawn<MeshRenderer>("Ghost", null, p.transform).gameObject;
            p.ghostVisual.SetActive(false);
        });
        Door("PlateDoor", 2, new Vector3(3f, 1f, 5f));

        Spawn<EnemyLogic>("Enemy", e =>
        {
            // The tag is lower-case "enemy", unlike "Player" and "Object". Unity's tag comparisons
            // are case-sensitive.
            e.tag = "enemy";
            e.transform.position = new Vector3(-4f, 0f, 0f);
            e.gameObject.AddComponent<NavMeshAgent>();
            e.gameObject.AddComponent<Rigidbody>().useGravity = false;
            e.gameObject.AddComponent<BoxCollider>();
            Spawn<OnVisionAggro>("Vision", v =>
            {
                Trigger(v, new Vector3(3f, 3f, 3f));
                // OnVisionAggro's player field is private, so it is set by reflection. If the
                // field is renamed, GetField returns null and SetValue throws a
                // NullReferenceException.
                typeof(OnVisionAggro).GetField("player", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(v, player.transform);
                // The wander component sits on the Vision child and is given the enemy's transform
                // and a speed of 0.3.
                var wander = v.gameObject.AddComponent<OnRandomSearch>();
                wander.enemy = e.transform;
                wander.moveSpeed = 0.3f;
            }, e.transform);
            Spawn<OnAttackMode>("Reach", a => Trigger(a, Vector3.one), e.transform);
        });
        Spawn<Damage>("Spikes", d =>
        {
            // The spikes are centred at (0, 1, -3), 3 wide, 2 high and 1.5 deep, so they span z
            // -3.75 to -2.25 and Main's walk crosses them.
            d.transform.position = new Vector3(0f, 1f, -3f);
            Trigger(d, new Vector3(3f, 2f, 1.5f));
        });
    }

    static ComboButton Dial(CombinationLock lockMaster, int index, float x) => Spawn<ComboButton>("Dial" + index, d =>
    {
        d.lockMaster = lockMaster;
        d.buttonIndex = index;
        d.gameObject.layer = InteractableLayer;
        // A thin 0.8 by 0.8 by 0.2 box at eye height (y 1.6) and z 2, in front of the player's
        // start.
        d.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.8f, 0.8f, 0.2f);
        d.transform.position = new Vector3(x, 1.6f, 2f);
        d.textDisplay = Spawn<TextMeshProUGUI>("Digit", t => t.text = "0", d.transform);
    });

    static void Door(string name, int id, Vector3 at) => Spawn<Door>(name, d =>
    {
        d.doorID = id;
        d.transform.position = at;
    });

    static void GameOver()
    {
        var actions = Spawn<GameOverActions3D>("GameOverActions");
        // Both buttons call into the one GameOverActions3D.
        GameOverButton("TryAgain", actions.OnTryAgainPress);
        GameOverButton("Exit", actions.OnExitPress);
    }

    static void GameOverButton(string name, UnityAction onClick) => Spawn<GameOverButtonsUtility>(name, b =>
    {
        b.gameObject.AddComponent<Button>();
        b.buttonImage = b.gameObject.AddComponent<Image>();
        b.buttonText = Spawn<TextMeshProUGUI>(name + "Label", t => t.text = name, b.transform);
        // Each button gets its own UnityEvent with one listener, the matching GameOverActions3D
        // method.
        b.onClickCallback = new UnityEvent();
        b.onClickCallback.AddListener(onClick);
    });
}
