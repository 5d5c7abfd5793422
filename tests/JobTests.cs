/*
 * Plays each job of the game through a fresh scene from Start, driving it with host commands for
 * axis, keys, mouse, frames, clicks and sliders. It then reads positions, animator values, menus,
 * fades and audio to check the result. Every test calls Start first and uses Do, Heard, WalkTo and
 * Bird from the Play base. Forward is toward negative z, so the targets passed to WalkTo are
 * negative and grow more negative further into the level.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// One test a job of the game, each played through the scene that the start builds.
/// </summary>
public class JobTests : Play
{
    [Fact]
    public void RunAndTurn()
    {
        Start();
        Do("axis 1", "frames 60");
        Assert.Equal(-5f, Bird.z, 1);
        Assert.Equal(0f, Bird.x, 3);
        Assert.True(Scenes.BirdAnimator.GetFloat("Move") > 0.9f);
        Assert.Equal(1f, Scenes.BirdAnimator.GetFloat("Speed"));
        Assert.True(Scenes.BirdAnimator.GetBool("Grounded"));
        Transform camera = Camera.main.transform;
        // The camera sits at x -8 and faces along +x, a quarter turn from the default forward,
        // while its z follows the bird past -2.
        Assert.Equal(-8f, camera.position.x, 3);
        Assert.True(camera.position.z < -2f);
        Assert.Equal(0f, Quaternion.Angle(Quaternion.Euler(0f, 90f, 0f), camera.rotation), 1);

        Do("axis -1", "frames 30");
        Assert.Equal(-2.5f, Bird.z, 1);
        Assert.Equal(0f, Quaternion.Angle(Quaternion.LookRotation(Vector3.back), Scenes.Bird.transform.rotation), 1);
    }

    [Fact]
    public void Jump()
    {
        Start();
        Do("frames 5");
        // Five frames first let the bird settle before Space is pressed, and Heard captures the
        // jump line that the pitch is read from.
        string heard = Heard("key Space", "frames 15");
        Assert.True(Bird.y > 1f);
        Assert.True(Scenes.BirdAnimator.GetBool("Jump"));
        // The pitch is parsed with the invariant culture so that the dot in the printed number
        // reads the same on any machine locale.
        float pitch = float.Parse(Regex.Match(heard, @"Bird: jump \(pitch ([0-9.]+)").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
        Assert.InRange(pitch, 0.8f, 1.1f);

        // The rise ends at frame 30; gravity alone brings the bird down from there.
        Do("frames 35");
        // Twenty frames have passed by the end of the rise check, so this checks frame 55, when
        // the bird is still above 0.5, and the next check at frame 80 finds it on the ground.
        Assert.True(Bird.y > 0.5f);
        Do("frames 25");
        Assert.Equal(0f, Bird.y, 2);
        Assert.True(Scenes.BirdAnimator.GetBool("Grounded"));
    }

    [Fact]
    public void Footsteps()
    {
        Start();
        // Standing still for 60 frames plays no step sound, while 60 frames of walking play five
        // or six sounds named step-1 to step-3.
        Assert.DoesNotContain("step-", Heard("frames 60"));
        int steps = Regex.Matches(Heard("axis 1", "frames 60"), @"Feet: step-[123]").Count;
        Assert.InRange(steps, 5, 6);
    }

    [Fact]
    public void HeadLook()
    {
        Start();
        Do("mouse 900 700", "frames 60");
        float toCursor = Host.HeadTurn;
        Assert.True(toCursor > 10f);

        Do("mouse 100 700", "frames 60");
        // Moving the cursor to the far left gives a turn of 0, not a negative one.
        Assert.Equal(0f, Host.HeadTurn, 0);

        // Drop 1 lies ahead and below the head once the bird is near it.
        WalkTo(-1.5f);
        Do("frames 60");
        // Near drop 1 the turn is negative, the other way from the positive turn toward the cursor
        // at x 900.
        Assert.True(Host.HeadTurn < -10f);
    }

    [Fact]
    public void DropPickup()
    {
        Start();
        WalkTo(-3.5f);
        Do("frames 1");
        // At z -3.5 the first drop's prompt is shown, and E then destroys the drop and raises the
        // level to 1.
        Assert.True(Scenes.Prompts[0].activeSelf);

        Do("key E", "frames 1");
        // The == null comparison holds for a destroyed Unity object as well as for a missing one.
        Assert.True(Scenes.Drops[0] == null);
        Assert.Equal(1, EuphoriaController.instance.Level);

        // Drop 2 is used on entry.
        WalkTo(-8.5f);
        Do("frames 1");
        Assert.True(Scenes.Drops[1] == null);
        Assert.Equal(2, EuphoriaController.instance.Level);
    }

    [Fact]
    public void EuphoriaStages()
    {
        Start();
        Character character = Scenes.Bird.GetComponent<Character>();
        WalkTo(-3.7f);
        Do("key E", "frames 90");
        Assert.Equal(1, EuphoriaController.instance.Level);
        Assert.True(EuphoriaController.instance.IsEuphoriaActive);
        // During stage 1 the move speed is 5.2 and the blue of the skybox tint is 0.2. After 600
        // more frames they return to 4.5 and 0.8.
        Assert.Equal(5.2f, character.GetEuphoriaParameters().moveSpeed, 3);
        Assert.Equal(1f, character.GetEuphoriaParameters().footStep, 3);
        Assert.Equal(0.2f, RenderSettings.skybox.GetColor("_Tint").b, 3);
        // Only the second of the six level objects is active, and it is placed at the bird's z.
        Assert.Equal(new[] { false, true, false, false, false, false }, Scenes.Levels.Select(l => l.activeSelf));
        Assert.Equal(Bird.z, Scenes.Levels[1].transform.position.z, 3);

        Do("frames 600");
        Assert.False(EuphoriaController.instance.IsEuphoriaActive);
        Assert.Equal(4.5f, character.GetEuphoriaParameters().moveSpeed, 3);
        Assert.Equal(0.8f, RenderSettings.skybox.GetColor("_Tint").b, 3);
        // Animator Speed settles at 0.9 after the stage, below the 1 seen before any drop in
        // RunAndTurn.
        Assert.Equal(0.9f, Scenes.BirdAnimator.GetFloat("Speed"), 3);
    }

    [Fact]
    public void Death()
    {
        Start();
        // Walking to z -20.5 takes the bird past the ledge at about z -20.2, so it falls and dies.
        WalkTo(-20.5f);
        Do("frames 60");
        Assert.False(Scenes.Bird.GetComponent<Character>().enabled);
        Assert.False(Scenes.Bird.GetComponent<BirdLook>().enabled);
        Assert.False(Scenes.Bird.GetComponent<PlayerFootsteps>().enabled);
        Assert.True(Scenes.BirdAnimator.GetBool("Dead"));
        Vector3 stopped = Bird;

        Do("frames 300");
        // After death the bird stays where it stopped. The fade goes black, with red 0, and shows
        // the fade menu without the finish text.
        Assert.Equal(stopped, Bird);
        Color fade = Scenes.Fade.color;
        Assert.True(fade.a > 0.5f && fade.r == 0f);
        Assert.True(Scenes.FadeMenu.activeSelf);
        Assert.False(Scenes.FinishText.activeSelf);
    }

    [Fact]
    public void Finish()
    {
        Start();
        WalkTo(-19.4f);
        // Jumping at z -19.4 while still moving clears the gap. The finish at z -42 then fades to
        // white, with red 1, and shows the finish text.
        Do("axis 1", "key Space", "frames 60");
        WalkTo(-42f);
        Do("frames 300");
        Assert.False(Scenes.Bird.GetComponent<Character>().enabled);
        Color fade = Scenes.Fade.color;
        Assert.True(fade.a > 0.5f && fade.r == 1f);
        Assert.True(Scenes.FinishText.activeSelf);
        Assert.True(Scenes.FadeMenu.activeSelf);
    }

    [Fact]
    public void FadeAndPause()
    {
        Start();
        // The scene opens fully faded and clears below alpha 0.9 within 60 frames.
        Assert.True(Scenes.Fade.color.a > 0.99f);
        Do("frames 60");
        Assert.True(Scenes.Fade.color.a < 0.9f);

        Do("key Escape", "frames 1", "axis 1", "frames 30");
        Assert.True(Scenes.PauseMenu.activeSelf);
        Assert.Equal(0f, Time.timeScale);
        // While paused, time scale is 0, so the held axis does not move the bird. After the second
        // Escape the same held axis carries it past -2.
        Assert.Equal(0f, Bird.z, 1);
        Do("key Escape", "frames 30");
        Assert.False(Scenes.PauseMenu.activeSelf);
        Assert.True(Bird.z < -2f);

        Do("key Escape", "frames 1", "click resume", "frames 1");
        Assert.False(Scenes.PauseMenu.activeSelf);
        Assert.Equal(1f, Time.timeScale);

        GameObject bird = Scenes.Bird;
        Do("key Escape", "frames 1", "click restart", "frames 60");
        Assert.True(bird == null);
        // The axis is still held at 1 from the pause steps, so the new bird walks past -4 in 60
        // frames after the restart.
        Assert.True(Bird.z < -4f);
        Assert.True(Scenes.Fade.color.a < 0.9f);

        Do("click quit");
        // Clicking quit does nothing while the pause menu is closed.
        Assert.False(Host.Quit);
        Do("key Escape", "frames 1", "click quit");
        Assert.True(Host.Quit);
    }

    [Fact]
    public void HintText()
    {
        Start();
        WalkTo(-2f);
        Do("frames 60");
        Assert.True(Scenes.Hint.color.a > 0.9f);
        WalkTo(-6f);
        Do("frames 60");
        Assert.True(Scenes.Hint.color.a < 0.1f);
    }

    [Fact]
    public void ZoneSwitches()
    {
        Start();
        Assert.False(Scenes.ZoneShown.activeSelf);
        WalkTo(-8f);
        // Reaching z -8 swaps the two zone objects: one becomes active and the other inactive.
        Assert.True(Scenes.ZoneShown.activeSelf);
        Assert.False(Scenes.ZoneHidden.activeSelf);
    }

    [Fact]
    public void FollowingPlatform()
    {
        Start();
        Do("axis 1", "frames 45");
        Vector3 platform = Scenes.Platform.transform.position;
        Assert.Equal(Bird.z, platform.z, 3);
        Assert.Equal(Bird.x, platform.x, 3);
        // The platform follows the bird's x and z but keeps its own height of -1.5.
        Assert.Equal(-1.5f, platform.y, 3);
    }

    [Fact]
    public void Music()
    {
        Start();
        AudioSource player = CompositorSystem.instance.GetComponent<AudioSource>();
        Assert.True(player.isPlaying && player.loop);
        Assert.Equal("game-theme", player.clip.name);

        Do("key Escape", "frames 1", "click restart", "frames 30");
        Assert.True(Scenes.Compositor == null);
        // The restart destroys the scene's compositor object, yet the music keeps playing from the
        // same AudioSource. Its volume is between 0.5 and 0.9 thirty frames after the restart and
        // back at 1 after 120 more.
        Assert.Same(player, CompositorSystem.instance.GetComponent<AudioSource>());
        Assert.InRange(player.volume, 0.5f, 0.9f);
        Do("frames 120");
        Assert.Equal(1f, player.volume);
        Assert.True(player.isPlaying);
    }

    [Fact]
    public void VolumeSettings()
    {
        Start("MenuScene");
        Do("slider music 0.75", "slider effects 0.25");
        Assert.True(Scenes.Mixer.GetFloat("Music", out float music));
        // The decibel values match 20·log10 of the slider value: 20·log10(0.75) ≈ -2.50 and
        // 20·log10(0.25) ≈ -12.04.
        Assert.Equal(-2.5f, music, 2);
        Assert.True(Scenes.Mixer.GetFloat("Effects", out float effects));
        Assert.Equal(-12.04f, effects, 2);

        // Setting the path again, to the same file, is how these tests make later reads come from
        // the file as saved; the reloaded scene then shows both volumes on its sliders.
        PlayerPrefs.path = PlayerPrefs.path;
        Start("MenuScene");
        Do("frames 1");
        Assert.Equal(0.75f, Scenes.Sliders["music"].value);
        Assert.Equal(0.25f, Scenes.Sliders["effects"].value);
        Scenes.Mixer.GetFloat("Music", out music);
        Assert.Equal(-2.5f, music, 2);
    }

    [Fact]
    public void MenuCamera()
    {
        Start("MenuScene");
        Do("frames 1");
        Assert.False(Scenes.BackButton.activeSelf);
        // The options point lies a quarter turn to the left, so the camera turns left, not round.
        Do("click options", "frames 10");
        // Ten frames into the move the camera has turned between 10 and 90 degrees. It reaches x
        // 10 by frame 120, and only then does the back button show.
        Assert.InRange(Quaternion.Angle(Quaternion.identity, Camera.main.transform.rotation), 10f, 90f);
        Do("frames 110");
        Assert.Equal(10f, Camera.main.transform.position.x, 1);
        Assert.True(Scenes.BackButton.activeSelf);
        Do("click back", "frames 120");
        Assert.Equal(0f, Camera.main.transform.position.x, 1);
        Assert.False(Scenes.BackButton.activeSelf);
    }
}
