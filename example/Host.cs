/*
 * Drives the scene scripts from text commands in place of a player. Start wipes the engine,
 * registers the scene builders, asks for a scene and steps one frame, so the scene is built and
 * its Start methods have run. Run turns each command into input, a button's action, a slider value
 * or a run of frames. Show reads the built objects through the references Scenes keeps and prints
 * them as one line. Quit is the shared stop signal: it ends a frames command early and Start
 * lowers it again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using static System.FormattableString;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Plays the host's part for the scripts: loads a scene, runs frames of 1/60 s, plays the keyboard,
/// the cursor, the buttons and the sliders, and tells what the screen would show.
/// </summary>
public static class Host
{
    /// <summary>
    /// Becomes true only when Application.Quit raises quitting, through the handler hooked once in
    /// the static constructor.
    /// </summary>
    public static bool Quit { get; private set; }

    static Host()
    {
        Application.quitting += () => Quit = true;
    }

    public static void Start(string scene)
    {
        // Reset destroys every object of an earlier run, kept ones too, and clears the input, so
        // the new scene starts from nothing.
        Engine.Reset();
        Quit = false;
        Scenes.Register();
        // LoadScene only records the name. The builder runs inside the Step below, followed by the
        // first Start and Update calls, so Show already sees a built scene.
        SceneManager.LoadScene(scene);
        Engine.Step();
    }

    /// <summary>
    /// Carries out one command line; a line it does not know gets a one-line error.
    /// </summary>
    public static void Run(string line)
    {
        // RemoveEmptyEntries absorbs repeated spaces. An empty line gives no words, so
        // FirstOrDefault gives null and the switch lands on default.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (words.FirstOrDefault())
            {
                case "frames":
                    // Steps at most the given count, e.g. 'frames 120' is two seconds at 1/60 s,
                    // and stops early once Quit is raised. A missing or unreadable count throws
                    // and is caught below.
                    for (int i = int.Parse(words[1]); i > 0 && !Quit; i--)
                    {
                        Engine.Step();
                    }
                    break;
                case "axis":
                    // Input.SetAxis keeps only the sign, so 'axis 0.3' stores 1 and 'axis -2'
                    // stores -1.
                    Input.SetAxis("Horizontal", Number(words[1]));
                    break;
                // Enum.TryParse ignores case, so 'key escape' works, and a name it cannot read
                // falls to default. Input.down is cleared at the end of every Step, so the key
                // counts as down for one frame only.
                case "key" when Enum.TryParse(words[1], true, out KeyCode key):
                    Input.PressKey(key);
                    break;
                case "mouse":
                    Input.mousePosition = new Vector3(Number(words[1]), Number(words[2]), 0f);
                    break;
                // Restart and quit appear on both menus, so the first entry whose object is active
                // in the hierarchy wins. A button under a hidden menu gives no action and falls to
                // default.
                case "click" when Scenes.Buttons.Where(b => b.name == words[1] && b.button.activeInHierarchy).Select(b => b.press).FirstOrDefault() is Action press:
                    press();
                    break;
                // The game's sliders sit inside the pause menu, so while that menu is hidden they
                // are refused like an unknown name.
                case "slider" when Scenes.Sliders.TryGetValue(words[1], out Slider slider) && slider.gameObject.activeInHierarchy:
                    slider.value = Number(words[2]);
                    break;
                default:
                    Console.WriteLine("error: no such command, or its button or slider is not shown: " + line);
                    break;
            }
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is OverflowException)
        {
            // Only parse and missing-word errors are reported here; any other exception from a
            // script passes on to the caller.
            Console.WriteLine("error: " + e.Message + " in: " + line);
        }
    }

    /// <summary>
    /// Invariant culture, so '0.5' reads the same on any locale.
    /// </summary>
    private static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    /// <summary>
    /// One line of what the screen would show.
    /// </summary>
    public static string Show()
    {
        // With no compositor, or with its source not playing, the music part prints 'silent'.
        AudioSource player = CompositorSystem.instance == null ? null : CompositorSystem.instance.GetComponent<AudioSource>();
        string music = player != null && player.isPlaying ? Invariant($"{player.clip.name} at {player.volume:F2}") : "silent";
        // BackButton is assigned only by the menu builder, so this branch prints the menu scene's
        // line, with the mixer's dB beside the settings' linear volumes.
        if (Scenes.BackButton != null)
        {
            Scenes.Mixer.GetFloat("Music", out float musicDb);
            Scenes.Mixer.GetFloat("Effects", out float effectsDb);
            AudioSettings volumes = AudioSettings.instance;
            return Invariant($"camera {Camera.main.transform.position} | back {(Scenes.BackButton.activeSelf ? "shown" : "hidden")} | music {music} | volume music {volumes.MusicVolume:F2} ({musicDb:F1} dB) effects {volumes.EffectsVolume:F2} ({effectsDb:F1} dB)");
        }
        // Bird is assigned only by the game builder, so it stays null until a game scene has been
        // built.
        if (Scenes.Bird == null)
        {
            return "no scene";
        }
        Animator animator = Scenes.BirdAnimator;
        EuphoriaController euphoria = EuphoriaController.instance;
        Material sky = RenderSettings.skybox;
        string bird = Invariant($"bird {Scenes.Bird.transform.position} grounded {animator.GetBool("Grounded")} move {animator.GetFloat("Move"):F2} speed {animator.GetFloat("Speed"):F2}")
            + (animator.GetBool("Jump") ? " jumped" : "") + (animator.GetBool("Dead") ? " dead" : "")
            + Invariant($" head {HeadTurn:F0}");
        string menus = (Scenes.PauseMenu.activeSelf ? " pause-menu" : "") + (Scenes.FadeMenu.activeSelf ? " fade-menu" : "")
            + (Scenes.FinishText.activeSelf ? " finish-text" : "");
        return bird
            + " | prompts " + Names(Scenes.Prompts)
            + Invariant($" | stage {euphoria.Level} left {euphoria.RemainingTime:F2} sky {sky.GetColor("_Tint")} exposure {sky.GetFloat("_Exposure"):F2}")
            + Invariant($" | fade {Scenes.Fade.color.a:F2}{menus} | hint {Scenes.Hint.color.a:F2}")
            + " | shown " + Names(Scenes.Levels.Append(Scenes.ZoneShown).Append(Scenes.ZoneHidden))
            + Invariant($" | platform {Scenes.Platform.transform.position} | music {music}");
    }

    /// <summary>
    /// The head's turn from its rest pose, in degrees either way.
    /// </summary>
    public static float HeadTurn
    {
        get
        {
            // The rotation relative to the rest pose, read as its Z Euler angle in the range 0 to
            // 360.
            float turn = (Quaternion.Inverse(Scenes.HeadRest) * Scenes.Head.localRotation).eulerAngles.z;
            // Folds the angle into -180 to 180: 350 gives -10, while 30 stays 30.
            return turn > 180f ? turn - 360f : turn;
        }
    }

    private static string Names(IEnumerable<GameObject> objects)
    {
        // A child is shown by its parent's name, so each prompt appears as the drop it hangs
        // under, e.g. 'Drop 2'. Null and inactive entries are skipped, and an empty result prints
        // 'none'.
        string names = string.Join(", ", objects.Where(o => o != null && o.activeInHierarchy).Select(o => o.transform.parent == null ? o.name : o.transform.parent.name));
        return names.Length > 0 ? names : "none";
    }
}
