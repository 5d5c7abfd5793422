/*
 * Builds the two scenes in code in place of scene files, each builder registered by name so that a
 * load request runs it in the next frame. A builder creates objects and components, then writes
 * the scripts' private serialized fields by name through reflection. It keeps references in static
 * fields for Host to read and click. A builder resets only the fields it assigns, so after a scene
 * change the other scene's fields keep their old values.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds GameScene and MenuScene as their scene files would hold them: objects, components and
/// serialized fields, all set before the stand-in wakes the scene.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Each drop is put on this layer, and the look script's dropLayer gets the matching mask 1
    /// &lt;&lt; 8 = 256, so the two agree.
    /// </summary>
    public const int DropLayer = 8;
    /// <summary>
    /// Shared by the builder, which poses the head with it, and by Host.HeadTurn, which measures
    /// the head's turn from it.
    /// </summary>
    public static readonly Quaternion HeadRest = Quaternion.Euler(0f, -90f, -90f);

    // Buttons and sliders of the scene that is loaded, by the name the host gives them.
    public static readonly List<(string name, GameObject button, Action press)> Buttons = new List<(string, GameObject, Action)>();
    /// <summary>
    /// Keyed by name, so a second slider of the same name replaces the first. Buttons is a list
    /// instead, because restart and quit occur on two menus.
    /// </summary>
    public static readonly Dictionary<string, Slider> Sliders = new Dictionary<string, Slider>();

    public static GameObject Bird;
    public static Transform Head;
    public static Animator BirdAnimator;
    public static List<GameObject> Drops;
    public static List<GameObject> Prompts;
    public static GameObject[] Levels;
    public static GameObject PauseMenu;
    public static GameObject FadeMenu;
    public static GameObject FinishText;
    public static Image Fade;
    public static Text Hint;
    public static GameObject ZoneShown;
    public static GameObject ZoneHidden;
    public static GameObject Platform;
    public static AudioMixer Mixer;
    public static GameObject BackButton;
    public static CompositorSystem Compositor;

    public static void Register()
    {
        SceneManager.Register("GameScene", BuildGame);
        SceneManager.Register("MenuScene", BuildMenu);
    }

    private static void BuildGame()
    {
        // Cleared first, since these static collections would otherwise still hold the buttons and
        // sliders of the scene built before.
        Buttons.Clear();
        Sliders.Clear();
        // The camera starts at (-8, 1, 0), the same value given to the bird's CameraOffset, with
        // the bird at the origin.
        MainCamera(new Vector3(-8f, 1f, 0f));
        Material sky = new Material("Skybox");
        sky.SetColor("_Tint", Color.white);
        sky.SetFloat("_Exposure", 1f);
        // The sky starts white at exposure 1; Show prints both values.
        RenderSettings.skybox = sky;

        // The bird's model faces -Z, the way that Character calls forward for positive input.
        Bird = Make("Bird", Vector3.zero);
        Bird.tag = "Player";
        CharacterController controller = Bird.AddComponent<CharacterController>();
        // Centre y 0.5 and height 1 put the capsule between y 0 and y 1, so the bird stands on the
        // ground's top face at y 0.
        controller.center = new Vector3(0f, 0.5f, 0f);
        controller.radius = 0.25f;
        controller.height = 1f;
        GameObject model = Make("Model", Vector3.zero, Bird);
        model.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
        // The Animator sits on the turned child, not on Bird, and Host reads it through
        // BirdAnimator.
        BirdAnimator = model.AddComponent<Animator>();
        Head = Make("Head", new Vector3(0f, 0.9f, 0f), model).transform;
        Head.localRotation = HeadRest;

        Character character = Bird.AddComponent<Character>();
        Set(character, "CameraOffset", new Vector3(-8f, 1f, 0f));
        Set(character, "_anim", BirdAnimator);
        Set(character, "rotationSpeed", 720f);
        CharacterAudioEffects effects = Bird.AddComponent<CharacterAudioEffects>();
        Set(effects, "audioSource", Bird.AddComponent<AudioSource>());
        Set(effects, "_audio", new[] { Clip("land", 0.2f), Clip("jump", 0.3f) });
        PlayerFootsteps footsteps = Bird.AddComponent<PlayerFootsteps>();
        // A separate child source, so footsteps do not share the source that plays the land and
        // jump clips.
        Set(footsteps, "audioSource", Make("Feet", Vector3.zero, Bird).AddComponent<AudioSource>());
        Set(footsteps, "footstepClips", new[] { Clip("step-1", 0.1f), Clip("step-2", 0.1f), Clip("step-3", 0.1f) });
        BirdLook look = Bird.AddComponent<BirdLook>();
        Set(look, "head", Head);
        // The head turns about its local Z, which the rest pose lays along the camera's view; the
        // beak points ahead and a little up.
        Set(look, "headLookAxis", new Vector3(-0.5f, 1f, 0f));
        // The cast boxes a LayerMask, the field's type. SetValue applies no implicit conversion,
        // so a plain int would be rejected.
        Set(look, "dropLayer", (LayerMask)(1 << DropLayer));

        // Ground with a gap between z -20 and -22, where the dead zone waits below, long enough to
        // catch a bird that runs into the gap.
        Box("Ground 1", new Vector3(0f, -0.5f, -8f), new Vector3(2f, 1f, 24f), false);
        // Ground 1 spans z -20 to 4 and Ground 2 spans z -45 to -22, both topped at y 0, which
        // leaves the gap. The dead zone spans z -26 to -16 and y -7 to -5, wider than the gap.
        Box("Ground 2", new Vector3(0f, -0.5f, -33.5f), new Vector3(2f, 1f, 23f), false);
        Box("Dead Zone", new Vector3(0f, -6f, -21f), new Vector3(4f, 2f, 10f), true).AddComponent<DeadZone>();
        // The finish trigger stands on Ground 2 and spans y -0.5 to 2.5.
        Box("Finish", new Vector3(0f, 1f, -42f), new Vector3(2f, 3f, 1f), true).AddComponent<FinishTrigger>();

        Drops = new List<GameObject>();
        Prompts = new List<GameObject>();
        // Five drops lie before the gap and the one at -30 lies past it, on Ground 2.
        foreach (float z in new[] { -4f, -9f, -12f, -15f, -18f, -30f })
        {
            // Count is read before the Add, so the names run from Drop 1 to Drop 6.
            GameObject drop = Box("Drop " + (Drops.Count + 1), new Vector3(0f, 0.8f, z), Vector3.one, true);
            drop.layer = DropLayer;
            DropInteraction interaction = drop.AddComponent<DropInteraction>();
            // The prompt is a child of its drop, which is why Host names prompts by their parent.
            Prompts.Add(Make("Prompt", new Vector3(0f, 1f, 0f), drop));
            Set(interaction, "interactionCanvas", Prompts[Prompts.Count - 1]);
            // Only the drop at z -9, Drop 2, gets true; the exact comparison matches because both
            // values come from the same literal.
            Set(interaction, "useIfTriggered", z == -9f);
            Drops.Add(drop);
        }

        // The hint trigger spans z -3 to -1, just ahead of the bird's start along -Z. Show prints
        // its Text's alpha.
        GameObject hint = Box("Hint", new Vector3(0f, 1f, -2f), new Vector3(2f, 3f, 2f), true);
        GameObject hintCanvas = Make("Canvas", new Vector3(0f, 1f, 0f), hint);
        hintCanvas.AddComponent<Canvas>();
        Hint = Make("Text", Vector3.zero, hintCanvas).AddComponent<Text>();
        Hint.text = "E takes a drop";
        Set(hint.AddComponent<TextPanel>(), "text", Hint);

        ZoneShown = Make("Zone Shown", new Vector3(0f, 2f, -8f));
        // Zone Shown starts hidden and Zone Hidden starts shown. The zone trigger below, spanning
        // z -7.5 to -6.5, gets each in its own array.
        ZoneShown.SetActive(false);
        ZoneHidden = Make("Zone Hidden", new Vector3(0f, 2f, -6f));
        TriggerZone zone = Box("Zone", new Vector3(0f, 1f, -7f), new Vector3(2f, 3f, 1f), true).AddComponent<TriggerZone>();
        Set(zone, "enabeledObject", new[] { ZoneShown });
        Set(zone, "desabeledObject", new[] { ZoneHidden });

        Platform = Make("Platform", new Vector3(0f, -1.5f, 0f));
        Set(Platform.AddComponent<PlatformPosition>(), "Character", Bird.transform);

        GameObject canvas = Make("Canvas", Vector3.zero);
        PauseMenu = Make("Pause Menu", Vector3.zero, canvas);
        FadeMenu = Make("Fade Menu", Vector3.zero, canvas);
        Text finish = Make("Finish Text", Vector3.zero, canvas).AddComponent<Text>();
        finish.text = "You reached the finish";
        FinishText = finish.gameObject;
        Fade = Make("Fade", Vector3.zero, canvas).AddComponent<Image>();
        FadeControl fade = canvas.AddComponent<FadeControl>();
        Set(fade, "Menu", PauseMenu);
        Set(fade, "FadeMenu", FadeMenu);
        Set(fade, "FadeText", finish);
        Set(fade, "Fade", Fade);
        // Buttons are made as children of their menu, so Host can click one only while that menu
        // is active.
        Button("resume", PauseMenu, fade.CloseMenu);
        Button("restart", PauseMenu, fade.ReloadLevel);
        Button("quit", PauseMenu, fade.QuitGame);
        Button("restart", FadeMenu, fade.ReloadLevel);
        Button("quit", FadeMenu, fade.QuitGame);
        // The menus are hidden after their children are made; a hidden parent leaves its buttons
        // and sliders inactive in the hierarchy.
        PauseMenu.SetActive(false);
        FadeMenu.SetActive(false);
        FinishText.SetActive(false);

        AudioSettings audioSettings = Make("Audio Settings", Vector3.zero).AddComponent<AudioSettings>();
        // The mixer is kept for Show and handed to AudioSettings in one step. Its exposed Music
        // and Effects parameters start at 0.
        Set(audioSettings, "audioMixer", Mixer = new AudioMixer("Mixer", "Music", "Effects"));
        // The volume sliders sit in the pause menu, so 'slider music' is accepted only while the
        // game is paused.
        Set(audioSettings, "musicSlider", SliderIn(PauseMenu, "music"));
        Set(audioSettings, "effectsSlider", SliderIn(PauseMenu, "effects"));

        // Six levels at y -3 with only Level 0 active; Show lists whichever are active.
        Levels = new GameObject[6];
        for (int i = 0; i < Levels.Length; i++)
        {
            Levels[i] = Make("Level " + i, new Vector3(0f, -3f, 0f));
            Levels[i].SetActive(i == 0);
        }
        EuphoriaController euphoria = Make("Euphoria", Vector3.zero).AddComponent<EuphoriaController>();
        Set(euphoria, "character", character);
        // Next, the fifth-effect event is read by reflection and given a listener that calls
        // FadeOn(false) on the canvas's FadeControl.
        Set(euphoria, "LevelScene", Levels);
        ((UnityEngine.Events.UnityEvent)Get(euphoria, "onFifthEffectSettled")).AddListener(() => fade.FadeOn(false));

        Music("game-theme");
    }

    private static void BuildMenu()
    {
        Buttons.Clear();
        Sliders.Clear();
        MainCamera(new Vector3(0f, 1f, -10f));
        Transform menuPoint = Make("Menu Point", new Vector3(0f, 1f, -10f)).transform;
        Transform optionsPoint = Make("Options Point", new Vector3(10f, 1f, -10f)).transform;
        // The options point lies 10 units along X from the menu point and is turned -90 degrees
        // about Y.
        optionsPoint.rotation = Quaternion.Euler(0f, -90f, 0f);

        GameObject canvas = Make("Canvas", Vector3.zero);
        AudioSettings audioSettings = Make("Audio Settings", Vector3.zero).AddComponent<AudioSettings>();
        Set(audioSettings, "audioMixer", Mixer = new AudioMixer("Mixer", "Music", "Effects"));
        OptionsController options = Make("Options", Vector3.zero).AddComponent<OptionsController>();
        Slider music = SliderIn(canvas, "music");
        Slider effects = SliderIn(canvas, "effects");
        // The menu sliders report changes to OptionsController through onValueChanged. They sit
        // directly on the always-active canvas, so they can be set at any time.
        music.onValueChanged.AddListener(options.SetMusicVolume);
        effects.onValueChanged.AddListener(options.SetEffectsVolume);
        Set(options, "MusicSlider", music);
        Set(options, "EffectSlider", effects);

        Cameraposition cameraPosition = Make("Camera Position", Vector3.zero).AddComponent<Cameraposition>();
        BackButton = Make("Back", Vector3.zero, canvas);
        // Index 0 is the menu point and index 1 the options point, matching the numbers the
        // options and back buttons pass to setPosition.
        Set(cameraPosition, "points", new[] { menuPoint, optionsPoint });
        Set(cameraPosition, "BackButton", BackButton);
        Button("options", canvas, () => cameraPosition.setPosition(1));
        // Added directly rather than through Button, so the clickable object is the same
        // BackButton that Cameraposition receives and Show reports. 'back' is accepted only while
        // that object is active.
        Buttons.Add(("back", BackButton, () => cameraPosition.setPosition(0)));

        Music("menu-theme");
    }

    private static void MainCamera(Vector3 position)
    {
        GameObject camera = Make("Main Camera", position);
        // MainCamera is the tag Camera.main looks for, and Show reads the camera's position
        // through it.
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
    }

    /// <summary>
    /// The music player and the scene's music, which starts at once and loops.
    /// </summary>
    private static void Music(string clip)
    {
        GameObject compositor = Make("Compositor", Vector3.zero);
        // This AudioSource sits beside the CompositorSystem, and Show looks for it there through
        // GetComponent.
        compositor.AddComponent<AudioSource>();
        Compositor = compositor.AddComponent<CompositorSystem>();
        MusicController music = Make("Music", Vector3.zero).AddComponent<MusicController>();
        // A blank 60-second clip. MusicController's fields are public, so they are set directly
        // without reflection.
        music.Music = Clip(clip, 60f);
        music.LoopMusic = true;
        music.PlayAwake = true;
    }

    private static GameObject Make(string name, Vector3 localPosition, GameObject parent = null)
    {
        GameObject obj = new GameObject(name);
        if (parent != null)
        {
            // worldPositionStays is false, so the local position set next is relative to the
            // parent; without a parent it is the world position.
            obj.transform.SetParent(parent.transform, false);
        }
        obj.transform.localPosition = localPosition;
        return obj;
    }

    private static GameObject Box(string name, Vector3 center, Vector3 size, bool trigger)
    {
        GameObject obj = Make(name, center);
        BoxCollider box = obj.AddComponent<BoxCollider>();
        box.size = size;
        // True for the zones, drops, hint and finish; false only for the solid ground.
        box.isTrigger = trigger;
        return obj;
    }

    private static void Button(string name, GameObject panel, Action press)
    {
        // The button's object is a fresh child of the panel with no component; Host uses only its
        // active state and the press action.
        Buttons.Add((name, Make(name, Vector3.zero, panel), press));
    }

    private static Slider SliderIn(GameObject panel, string name)
    {
        // Stored under the short name, e.g. 'music', while the object itself is named 'music
        // slider'.
        return Sliders[name] = Make(name + " slider", Vector3.zero, panel).AddComponent<Slider>();
    }

    /// <summary>
    /// A blank placeholder clip of the given length.
    /// </summary>
    private static AudioClip Clip(string name, float seconds)
    {
        // Mono at 44100 Hz, with samples = seconds × 44100: 0.2 s gives 8820 samples.
        return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
    }

    private static FieldInfo Field(object target, string field)
    {
        // Searches the runtime type. Private fields declared on a base class are not found by this
        // lookup, and a name not found gives null.
        return target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
    }

    /// <summary>
    /// A null FieldInfo from a misnamed field throws NullReferenceException here. A value of the
    /// wrong type makes SetValue throw ArgumentException.
    /// </summary>
    private static void Set(object target, string field, object value) => Field(target, field).SetValue(target, value);

    private static object Get(object target, string field) => Field(target, field).GetValue(target);
}
