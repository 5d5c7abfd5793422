/*
 * Checks the single rules behind the jobs, one script at a time. For Character that means the
 * coyote jump and ceilings; after it come step pace, head-turn priority, drop use, euphoria stage
 * limits and frame splitting, volume conversion and clamping, mixer warnings, and the pause key
 * during a fade. The euphoria tests call UseDrop and Engine.Step directly to set exact times, and
 * one test swaps a private field by reflection.
 */
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

/// <summary>
/// The rules and branches that the jobs rest on, grouped by script.
/// </summary>
public class RuleTests : Play
{
    // Character

    [Fact]
    public void CoyoteJumpOnlyOnceAndOnlyJustAfterTheLedge()
    {
        Start();
        WalkTo(-20.2f);
        Do("axis 1", "frames 4");
        // Four frames past the ledge the bird has dropped below 0, yet Space still jumps once. The
        // second Space in the air prints no second jump.
        Assert.True(Bird.y < 0f);
        string heard = Heard("key Space", "frames 10", "key Space", "frames 10");
        Assert.Single(Regex.Matches(heard, "Bird: jump"));
        Assert.True(Bird.y > 0f);

        Start();
        WalkTo(-20.2f);
        // Twenty frames of falling after the ledge leave the coyote window closed, so Space then
        // prints no jump.
        Do("axis 1", "frames 4", "axis 0", "frames 20");
        Assert.DoesNotContain("Bird: jump", Heard("key Space", "frames 1"));
    }

    [Fact]
    public void CeilingEndsTheRise()
    {
        Start();
        new GameObject("Ceiling").AddComponent<BoxCollider>().transform.position = new Vector3(0f, 2f, 0f);
        Do("frames 5", "key Space", "frames 5");
        // With a box at y 2, the jump is cut off at y 0.5, where Jump alone passes 1. The bird
        // lands within 15 frames.
        Assert.Equal(0.5f, Bird.y, 2);
        Do("frames 15");
        Assert.Equal(0f, Bird.y, 2);
    }

    // PlayerFootsteps

    [Fact]
    public void StepIntervalFollowsTheStage()
    {
        Start();
        WalkTo(-3.7f);
        Do("key E", "frames 60");
        int steps = Regex.Matches(Heard("axis 1", "frames 60"), "Feet: step-").Count;
        // At stage 1, 60 frames of walking play only one or two steps, against five or six at the
        // base pace in Footsteps.
        Assert.InRange(steps, 1, 2);
    }

    // BirdLook

    [Fact]
    public void NearestDropComesBeforeTheCursorAndTheTurnIsHeld()
    {
        Start();
        Do("mouse 900 700");
        WalkTo(-1.5f);
        Do("frames 60");
        // The cursor is on the right, yet near drop 1 the turn is negative, toward the drop.
        Assert.True(Host.HeadTurn < -10f);

        // Drop 3 lies just behind the bird.
        WalkTo(-12.8f);
        Do("frames 60");
        // Only the size of the turn is checked, so a drop straight behind may turn the head 90
        // degrees either way.
        Assert.Equal(90f, Mathf.Abs(Host.HeadTurn), 0);
    }

    // DropInteraction

    [Fact]
    public void EOutsideADropDoesNothingAndADropIsUsedOnce()
    {
        Start();
        Do("key E", "frames 1");
        // E pressed away from any drop leaves the level at 0.
        Assert.Equal(0, EuphoriaController.instance.Level);
        WalkTo(-3.7f);
        // Two presses at drop 1 raise the level only once, and at z -9 drop 2 is used on entry, so
        // the level reaches 2.
        Do("key E", "frames 1", "key E", "frames 1");
        Assert.Equal(1, EuphoriaController.instance.Level);
        WalkTo(-9f);
        Do("key E", "frames 1");
        Assert.Equal(2, EuphoriaController.instance.Level);
    }

    // EuphoriaController

    [Fact]
    public void StageStopsAtFiveAndTheFifthEventFiresOnceSettled()
    {
        Start();
        EuphoriaController euphoria = EuphoriaController.instance;
        for (int drop = 0; drop < 5; drop++)
        {
            euphoria.UseDrop();
        }
        Do("frames 10");
        float left = euphoria.RemainingTime;
        euphoria.UseDrop();
        Assert.Equal(5, euphoria.Level);
        // A sixth drop at stage 5 neither raises the stage nor restarts its timer.
        Assert.Equal(left, euphoria.RemainingTime);

        // FadeOn(false) starts the fade to black from alpha 0.
        int frames = 10;
        for (; Scenes.Fade.color.a > 0.01f && frames < 600; frames++)
        {
            Do("frames 1");
        }
        // frames counts from the five drops, with the 10 already run included, so alpha reaches
        // 0.01 or below between frame 216 and 218. The cap of 600 stops a fade that never clears
        // from hanging the test.
        Assert.InRange(frames, 216, 218);
        Assert.Equal(0f, RenderSettings.skybox.GetFloat("_Exposure"));
        Assert.Equal(1.3f, Scenes.Bird.GetComponent<Character>().GetEuphoriaParameters().moveSpeed, 4);
        Do("frames 300");
        Assert.True(Scenes.FadeMenu.activeSelf);
    }

    [Fact]
    public void FrameTimeIsSplitWhenTheStageEnds()
    {
        Start();
        EuphoriaController euphoria = EuphoriaController.instance;
        euphoria.UseDrop();
        while (euphoria.RemainingTime > 0.05f)
        {
            Engine.Step();
        }
        // Stepping to 0.02 s before the end and then 0.05 s means 0.02 s finishes the stage and
        // 0.03 s runs into the 0.6 s exit blend.
        Engine.Step(euphoria.RemainingTime - 0.02f);
        Engine.Step(0.05f);
        // 0.03 / 0.6 = 0.05, which SmoothStep turns into 0.05²·(3 − 2·0.05) = 0.00725, so the
        // speed is 5.2 − 0.7·0.00725 ≈ 5.1949.
        float exit = Mathf.SmoothStep(0f, 1f, 0.03f / 0.6f);
        Assert.Equal(5.2f + (4.5f - 5.2f) * exit, Scenes.Bird.GetComponent<Character>().GetEuphoriaParameters().moveSpeed, 4);
    }

    // AudioSettings

    [Fact]
    public void VolumesInDecibels()
    {
        Start("MenuScene");
        Do("slider music 1", "slider effects 0");
        Scenes.Mixer.GetFloat("Music", out float music);
        Scenes.Mixer.GetFloat("Effects", out float effects);
        Assert.Equal(0f, music);
        // A slider at 1 gives 0 dB, at 0 it gives -80 dB rather than minus infinity, and at 0.5 it
        // gives 20·log10(0.5) ≈ -6.02.
        Assert.Equal(-80f, effects);
        Do("slider music 0.5");
        Scenes.Mixer.GetFloat("Music", out music);
        Assert.Equal(-6.02f, music, 2);
    }

    [Fact]
    public void SavedVolumesAreClamped()
    {
        File.WriteAllLines(PlayerPrefs.path, new[] { "Audio.MusicVolume=3", "Audio.EffectsVolume=-1" });
        PlayerPrefs.path = PlayerPrefs.path;
        Start();
        Do("frames 1");
        // The saved music volume of 3 is clamped to 1 and the saved effects volume of -1 to 0.
        Assert.Equal(1f, AudioSettings.instance.MusicVolume);
        Assert.Equal(0f, AudioSettings.instance.EffectsVolume);
    }

    [Fact]
    public void AParameterTheMixerLacksIsOnlyWarnedOf()
    {
        Start("MenuScene");
        typeof(AudioSettings).GetField("audioMixer", BindingFlags.Instance | BindingFlags.NonPublic)
            .SetValue(AudioSettings.instance, new AudioMixer("Music only", "Music"));
        // With a mixer made with only Music named, setting effects prints a warning. The volume is
        // still stored and saved to the prefs file.
        Assert.Contains("[warning]", Heard("slider effects 0.3"));
        Assert.Equal(0.3f, AudioSettings.instance.EffectsVolume);
        PlayerPrefs.path = PlayerPrefs.path;
        Assert.Equal(0.3f, PlayerPrefs.GetFloat("Audio.EffectsVolume", 0f));
    }

    // FadeControl

    [Fact]
    public void EscapeIsIgnoredWhileFading()
    {
        Start();
        WalkTo(-20.5f);
        // Walking off the ledge starts the death fade, and Escape pressed during it neither opens
        // the pause menu nor stops time.
        Do("frames 120", "key Escape", "frames 1");
        Assert.False(Scenes.PauseMenu.activeSelf);
        Assert.Equal(1f, Time.timeScale);
    }
}
