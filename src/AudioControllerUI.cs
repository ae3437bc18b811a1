/*
 * Routes UI audio through three AudioSource components on this GameObject: one for music, one for
 * one-shot effects and one for a restartable delete sound. The level setters store the new level
 * in GlobalVariables and scale it by GlobalVariables.VolumeMultiplier. PauseAllAudio acts on every
 * AudioSource found in the scene, not only these three.
 */
using UnityEngine;

public class AudioControllerUI : MonoBehaviour
{
    public AudioClip MouseOverDelete, MouseOverTick, FadeIn, FadeOut, DeleteNoise;
    public AudioClip[] GlitchNoises;
    public AudioClip[] MainGameMusic;

    private AudioSource soundSource;
    private AudioSource musicSource;
    private AudioSource deleteSource;

    void Awake()
    {
        // Sources are chosen by component order, so the object needs at least three AudioSources:
        // music first, effects second, delete noise third.
        musicSource = GetComponents<AudioSource>()[0];
        soundSource = GetComponents<AudioSource>()[1];
        deleteSource = GetComponents<AudioSource>()[2];
    }

    public void StartMusic()
    {
        musicSource.Play();
    }
    public void PauseMusic(bool pause)
    {
        if(pause == true)
        {
            musicSource.Pause();
        }
        else
        {
            musicSource.UnPause();
        }
    }
    public void PauseAllAudio(bool pause)
    {
        AudioSource[] audios = (AudioSource[])FindObjectsOfType(typeof(AudioSource));
        if(pause == true)
        {
            foreach(AudioSource a in audios)
            {
                a.Pause();
            }
        }
        else
        {
            foreach (AudioSource a in audios)
            {
                a.UnPause();
            }
        }
    }
    public void SetMusicVolume(float volume)
    {
        // The volume is a fraction of the stored music level; for example, 0.5 with level 4 and
        // multiplier 0.1 gives 0.2.
        musicSource.volume = volume * (GlobalVariables.MusicLevel * GlobalVariables.VolumeMultiplier);
    }
    public void SetMusicLevel(int level)
    {
        GlobalVariables.MusicLevel = level;
        musicSource.volume = level * GlobalVariables.VolumeMultiplier;
    }
    public void SetSoundLevel(int level, bool playTick = false)
    {
        GlobalVariables.SoundLevel = level;
        soundSource.volume = level * GlobalVariables.VolumeMultiplier;
        if(playTick == true)
        {
            PlayMouseOverTick();
        }
    }
    public void PlayMouseOverDelete()
    {
        soundSource.PlayOneShot(MouseOverDelete);
    }
    public void PlayMouseOverTick()
    {
        soundSource.PlayOneShot(MouseOverTick);
    }
    public void PlayFadeIn()
    {
        soundSource.PlayOneShot(FadeIn);
    }
    public void PlayFadeOut()
    {
        soundSource.PlayOneShot(FadeOut);
    }
    public void PlayDeleteNoise()
    {
        // Rewinding before Play restarts the noise from its beginning on its own source, so
        // StopDeleteNoise can cut it off without stopping other effects.
        deleteSource.time = 0;
        deleteSource.clip = DeleteNoise;
        deleteSource.Play();
    }
    public void StopDeleteNoise()
    {
        deleteSource.Stop();
    }
    public void PlayGlitchNoise()
    {
        // The integer Random.Range excludes its upper bound, so the index runs from 0 to Length-1.
        soundSource.PlayOneShot(GlitchNoises[Random.Range(0, GlitchNoises.Length)]);
    }
}
