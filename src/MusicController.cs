/*
 * Sends its clip and loop setting to the shared CompositorSystem, automatically at Start when
 * PlayAwake is set. Without an instance at Start, PlayMusic does nothing.
 */
using UnityEngine;

public class MusicController : MonoBehaviour
{
    private CompositorSystem compositorSystem;
    public AudioClip Music;
    public bool LoopMusic;
    public bool PlayAwake;

    void Start()
    {
        compositorSystem = CompositorSystem.instance;
        if (PlayAwake)
        {
            PlayMusic();
        }
    }

    public void PlayMusic()
    {
        if (compositorSystem != null)
        {
            compositorSystem.PlayMusic(Music, LoopMusic);
        }
    }
}
