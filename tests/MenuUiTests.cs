/*
 * Exercises the menu, audio-settings and game-over scripts through the engine test harness. Each
 * test spawns components, wires their inspector fields by hand, and drives them with frames,
 * simulated key presses or direct calls. It then asserts on slider values, on mixer levels read
 * through the UserGameSettings singleton, and on label colours, played sounds, object lifetimes
 * and the active scene. Volume tests share the Master mixer loaded from Resources, so the test
 * that moves its file away must put it back.
 */
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuUiTests : EngineTest
{
    /// <summary>
    /// Reads a parameter's level through the settings singleton rather than the mixer, so
    /// assertions check what the settings layer reports.
    /// </summary>
    static float Level(string p) => UserGameSettings.Instance.GetLevel(p);
    /// <summary>
    /// Builds fresh pointer data on every access, bound to whichever EventSystem is current at that
    /// moment.
    /// </summary>
    static PointerEventData Pointer => new PointerEventData(EventSystem.current);

    [Fact]
    public void OptionsShowAndWriteMixerLevelsAndFocusTheLabel()
    {
        // An EventSystem must exist first, because focus changes go through EventSystem.current.
        Spawn<EventSystem>("EventSystem");
        var label = Spawn<TextMeshProUGUI>("Label");
        // Only the music slider carries the label-focus component, so selecting the sfx slider
        // later takes focus away from the label.
        var music = Spawn<Slider>("Music", s => s.gameObject.AddComponent<SliderLabelFocusable>().myLabel = label);
        var sfx = Spawn<Slider>("Sfx");
        var chime = Spawn<AudioSource>("Chime");
        GameObject cmds = new GameObject("Commands"), credits = new GameObject("Credits");
        var ui = Spawn<OptionsUI>("Options", o => { o.musicSlider = music; o.sfxSlider = sfx; o.firstObjectFocus = music.gameObject; o.selectionChime = chime; o.commandsWindow = cmds; o.creditsWindow = credits; });
        bool alive = false;
        // Converting ui to bool is Unity's alive check, so alive records whether the object still
        // existed when the close event fired.
        ui.OnOptionsClosed += () => alive = ui;
        // Set before the first frame so the sliders' starting values can be checked: 0.5 for SFX,
        // and 1 for music, which is never set.
        UserGameSettings.Instance.SetVolume("SFXVol", 0.5f);
        EngineLoop.Frame(0.1f);
        Assert.Equal(1f, music.value);
        Assert.Equal(0.5f, sfx.value, 4);
        // Loading stored levels into the sliders must not play the chime; only the two user
        // changes below do.
        Assert.Empty(chime.played);
        // The first-focus object is the music slider, so its label takes the focus colour (1,
        // 215/255, 0) on the first frame.
        Assert.Equal(new Color(1, 215 / 255f, 0), label.color);

        music.value = 0.1f;
        sfx.value = 0f;
        Assert.Equal(2, chime.played.Count);
        Assert.Equal(0.1f, Level("MusicVol"), 4);
        // A slider set to 0 is expected to be stored as 1e-4, not as 0.
        Assert.Equal(1e-4f, Level("SFXVol"), 6);
        EventSystem.current.SetSelectedGameObject(sfx.gameObject);
        Assert.Equal(Color.white, label.color);

        ui.OpenCommandsWindow();
        ui.OpenCreditsWindow();
        Assert.True(cmds.activeSelf && credits.activeSelf);
        ui.CloseCommandWindow();
        ui.CloseCreditsWindow();
        Assert.False(cmds.activeSelf || credits.activeSelf);
        // Escape closes the options: the close event fires while the object is still alive, and
        // the object is destroyed afterwards.
        Press("<Keyboard>/escape");
        Assert.True(alive);
        Assert.False(ui);
    }

    [Fact]
    public void AFocusColourThatDoesNotParseLeavesTheLabel()
    {
        var es = Spawn<EventSystem>("EventSystem");
        var label = Spawn<TextMeshProUGUI>("Label", l => l.color = Color.red);
        // The test expects the focus colour string "gold" to fail to parse, which leaves the
        // label's red in place.
        es.SetSelectedGameObject(Spawn<SliderLabelFocusable>("S", f => { f.myLabel = label; f.hexFocusColor = "gold"; }).gameObject);
        Assert.Equal(Color.red, label.color);
    }

    [Fact]
    public void SettingsExistBeforeTheFirstSceneAndAreKept()
    {
        UserGameSettings seen = null;
        // The callback runs while scene A loads, so finding the settings object there shows it
        // already exists when the first scene loads.
        SceneManager.Register("A", () => seen = Object.FindAnyObjectByType<UserGameSettings>());
        SceneManager.LoadScene("A");
        Assert.True(seen);
        // Loading a second scene must neither destroy the object nor replace the singleton
        // instance.
        SceneManager.LoadScene("B");
        Assert.True(seen);
        Assert.Same(seen, UserGameSettings.Instance);
    }

    [Fact]
    public void WithoutTheMixerFileLevelsStayAtTheFallback()
    {
        var file = Path.Combine(System.AppContext.BaseDirectory, "Resources", "Master.mixer");
        // Moving the asset away makes the Resources lookup fail; the finally block restores it so
        // later tests that load Master still work.
        File.Move(file, file + ".away");
        try
        {
            UserGameSettings.Instance.SetVolume("MusicVol", 0.1f);
            // With no mixer the write is dropped, the level stays at its fallback of 0.75, and an
            // error is logged.
            Assert.Equal(0.75f, Level("MusicVol"));
            Assert.Contains("Error: USERGAMESETTINGS: Mixer not", log.ToString());
        }
        finally { File.Move(file + ".away", file); }
    }

    [Fact]
    public void OptionsSettingsShowTheMixerWithoutWritingBack()
    {
        var mixer = Resources.Load<AudioMixer>("Master");
        mixer.SetFloat("MusicVol", -100f);
        mixer.SetFloat("SFXVol", -20f);
        var o = Spawn<OptionsSettings>("Options", o => { o.mainMixer = mixer; o.musicSlider = Spawn<Slider>("M"); o.sfxSlider = Spawn<Slider>("S"); });
        EngineLoop.Frame(0.1f);
        // Decibels map back to linear slider values as 10^(dB/20): -100 dB gives 1e-5 and -20 dB
        // gives 0.1.
        Assert.Equal(1e-5f, o.musicSlider.value, 7);
        Assert.Equal(0.1f, o.sfxSlider.value, 5);
        mixer.GetFloat("MusicVol", out float db);
        // Showing the levels must not write them back, so music stays at -100 dB.
        Assert.Equal(-100f, db);
        o.sfxSlider.value = 0.5f;
        mixer.GetFloat("SFXVol", out db);
        // A user change is written as 20·log10(value) dB, so 0.5 becomes about -6.0206 dB.
        Assert.Equal(-6.0206f, db, 3);
    }

    [Fact]
    public void SlidersKeepTheirValueForParametersTheMixerLacks()
    {
        // A freshly constructed mixer has no such parameters, so both reads fail and the sliders
        // must keep their preset 0.3 and 0.6.
        var o = Spawn<OptionsSettings>("Options", o => { o.mainMixer = new AudioMixer(); o.musicSlider = Spawn<Slider>("M", s => s.value = 0.3f); o.sfxSlider = Spawn<Slider>("S", s => s.value = 0.6f); });
        EngineLoop.Frame(0.1f);
        Assert.Equal((0.3f, 0.6f), (o.musicSlider.value, o.sfxSlider.value));
    }

    [Fact]
    public void SetVolumeLevelsAreWhatTheSettingsRead()
    {
        var mixer = Resources.Load<AudioMixer>("Master");
        // Both groups share the Master mixer. SetLevel is expected to drive MusicVol and SetLevel2
        // to drive SFXVol, as read back through the settings.
        var v = Spawn<SetVolume>("Volume", v => v.mixer = v.mixer2 = new AudioMixerGroup { audioMixer = mixer });
        v.SetLevel(0.5f);
        v.SetLevel2(0.1f);
        Assert.Equal(0.5f, Level("MusicVol"), 4);
        Assert.Equal(0.1f, Level("SFXVol"), 4);
    }

    [Fact]
    public void CreditsScrollDownOnceAndCloseAfterTelling()
    {
        var credits = Spawn<CreditsUI>("Credits", c => c.gameObject.AddComponent<ScrollRect>());
        var r = credits.GetComponent<ScrollRect>();
        // At 0.5 per second the view moves from the top (1) to 0.5 after one second and reaches 0
        // by 2.5 seconds. After a manual jump back to 1 it stays put, so the scroll runs only
        // once.
        Spawn<UISmoothAutoScroll>("Scroll", a => { a.scrollRect = r; a.scrollSpeed = 0.5f; }, credits.transform);
        EngineLoop.Run(1f);
        Assert.Equal(0.5f, r.verticalNormalizedPosition, 3);
        EngineLoop.Run(1.5f);
        Assert.Equal(0f, r.verticalNormalizedPosition);
        r.verticalNormalizedPosition = 1f;
        EngineLoop.Run(0.5f);
        Assert.Equal(1f, r.verticalNormalizedPosition);

        bool alive = false;
        // alive is captured when the event fires, so the event must fire before CloseMenu destroys
        // the credits object.
        credits.OnCreditsClosed += () => alive = credits;
        credits.CloseMenu();
        Assert.True(alive);
        Assert.False(credits);
    }

    [Fact]
    public void TheXOfTheFanMenusCreditsClosesThatCopyAndGivesTheInputBack()
    {
        // The X button's listener targets the prefab's own CreditsUI. The test expects clicking
        // the copy's X to destroy the copy and leave the prefab intact.
        var prefab = new GameObject("Credits");
        prefab.SetActive(false);
        var x = Spawn<Button>("X", parent: prefab.transform);
        x.onClick.AddListener(prefab.AddComponent<CreditsUI>().CloseMenu);
        var fan = Spawn<FanMenuController>("Fan", f =>
        {
            // Gives the fan menu one text child for each MenuAction name.
            foreach (var n in System.Enum.GetNames(typeof(MenuAction))) Spawn<TextMeshProUGUI>(n, parent: f.transform);
            f.creditsPrefab = prefab;
            f.selectionChime = f.confirmationChime = f.gameObject.AddComponent<AudioSource>();
        });
        fan.OpenCredits();
        var copy = Object.FindAnyObjectByType<CreditsUI>();
        copy.GetComponentInChildren<Button>().onClick.Invoke();
        Assert.False(copy);
        Assert.True(prefab);
        // After the copy closes, the menu must take input again: W is expected to leave the entry
        // at index 1 fully opaque.
        Press("<Keyboard>/w");
        Assert.Equal(1f, fan.GetComponentsInChildren<TextMeshProUGUI>()[1].alpha);
    }

    [Fact]
    public void AClickPlaysTheChimeAndPassesTheClickedObject()
    {
        var sound = Spawn<AudioSource>("Confirm");
        GameObject got = null;
        var h = Spawn<UIClickHandler>("Item", c => { c.confirmSound = sound; c.scriptableGameObject = new UnityEvent<GameObject>(); c.scriptableGameObject.AddListener(g => got = g); });
        h.OnPointerClick(Pointer);
        Assert.Same(h.gameObject, got);
        Assert.Single(sound.played);
        // Muting suppresses only the sound; the event still fires with the clicked object.
        h.muteSound = true;
        got = null;
        h.OnPointerClick(Pointer);
        Assert.Same(h.gameObject, got);
        h.muteSound = false;
        // With sound back on but no event assigned, a click plays nothing further, so the count
        // stays at one.
        h.scriptableGameObject = null;
        h.OnPointerClick(Pointer);
        Assert.Single(sound.played);
    }

    [Fact]
    public void GameOverButtonHighlightsAndRetriesLevelOne()
    {
        var actions = Spawn<GameOverActions2D>("GameOver");
        GameOverButtonsUtility u = null;
        // The utility's callback forwards the click to the 2D game-over actions, so invoking the
        // button reaches OnTryAgainPress.
        var btn = Spawn<Button>("TryAgain", b => { u = b.gameObject.AddComponent<GameOverButtonsUtility>(); u.normalColor = Color.cyan; u.buttonImage = Spawn<Image>("Bg"); u.buttonText = Spawn<TextMeshProUGUI>("Text"); u.onClickCallback = new UnityEvent(); u.onClickCallback.AddListener(actions.OnTryAgainPress); });
        (Color, Color) Look() => (u.buttonImage.color, u.buttonText.color);
        EngineLoop.Frame(0.1f);
        // After the first frame the button shows its normal colour with black text. Hover turns it
        // gray with yellow text, and leaving restores it.
        Assert.Equal((Color.cyan, Color.black), Look());
        u.OnPointerEnter(Pointer);
        Assert.Equal((Color.gray, Color.yellow), Look());
        u.OnPointerExit(Pointer);
        Assert.Equal((Color.cyan, Color.black), Look());
        btn.onClick.Invoke();
        Assert.Equal("LVL1", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void TheThreeDScreenRetriesLevelTwoAndExitQuits()
    {
        int quits = 0;
        // Counting Application.quitting shows that each exit handler quits, once per call.
        Application.quitting += () => quits++;
        var a = Spawn<GameOverActions3D>("GameOver");
        a.OnExitPress();
        Spawn<GameOverActions2D>("GameOver2D").OnExitPress();
        Assert.Equal(2, quits);
        // The 3D screen retries level two, whereas the 2D screen retries level one.
        a.OnTryAgainPress();
        Assert.Equal("LVL2", SceneManager.GetActiveScene().name);
    }
}
