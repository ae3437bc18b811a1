/*
 * Drives two synchronised music tracks and one sound-effect channel, held by three AudioSource
 * components on the same object. The pause and main tracks play side by side at the same sample
 * position, and cross-fading their volumes chooses which one is heard. Zone changes, fast-forward
 * and the outro swap clips while carrying the position across. Each one-shot effect plays through
 * the shared effect source at that source's volume. GetTimeIntervalSinceLastCheck turns the main
 * track's sample movement into elapsed seconds, measured from prevTimeSamples, which LoadHappened,
 * SetMusicTo and SetFastForward reset.
 */
using UnityEngine;

public class AudioController : MonoBehaviour {

    /// <summary>
    /// Indexed by the integer value of GlobalVariables.Zone, so each array needs an entry for every
    /// zone passed in; MainMusicClips and PauseMusicClips are read at the same index so a zone's
    /// two tracks play together.
    /// </summary>
    public AudioClip[] MainMusicClips;
    public AudioClip[] PauseMusicClips;
    public AudioClip OutroMusic;
    public AudioClip[] MaskSlides;
    public AudioClip LogoClunk1, LogoNoise, LogoClunk2, PickUpPiece, PutDownPiece, BadDropPiece, ReceiverUnlock, ReceiverDischarge, LoadingBar, GlitchMoveNoise;
    public AudioClip MirrorFlip, glitchMusic, DoorOnNoise, DoorOffNoise, CursorGrowNoise, HeartbeatNoise, HeartbeatSingle;
    public AudioClip SinisterRumbling, TesseractDrain, PowerNodeSpinUp, AlarmNoise, HJEMExplosion, HJEMRumble, WorldMapFire, WorldMapHit, HintFire, HintHit, HintActive;
    public AudioClip[] GlitchFireNoises;
    public AudioClip[] PowerNodeFireNoises;
    public AudioClip[] PowerNodeExplosions;
    public AudioClip[] ScreenDischargeNoises, MiniCannonNoises, GlitchNoises, FactoryNoises, FilterOn;
    public AudioClip FadeIn, CameraNoise, LightsClickOn, LightsClickOff, FastForward;
    public AudioClip[] UndoNoises;

    public bool introMusicOn;
    public bool IsFastForward;

    private AudioSource soundSource, pauseMusicSource, mainMusicSource;
    /// <summary>
    /// prevTimeSamples is the main track position at the last interval check; timeSampleDiff holds
    /// the last measured gap in samples.
    /// </summary>
    private int prevTimeSamples, timeSampleDiff;

    void Awake() {
        // Relies on component order: the first AudioSource carries the pause track, the second the
        // main track and the third all effects, so at least three must be attached.
        pauseMusicSource = this.GetComponents<AudioSource>()[0];
        mainMusicSource = this.GetComponents<AudioSource>()[1];
        soundSource = this.GetComponents<AudioSource>()[2];
    }

    /// <summary>
    /// Zeroes the interval baseline so the next GetTimeIntervalSinceLastCheck measures from sample
    /// 0 rather than from a position in the previous track.
    /// </summary>
    public void LoadHappened() {
        prevTimeSamples = 0;
        timeSampleDiff = 0;
    }

    public void StartMusic(bool changeMusicVols=true) {
        // Play is called on both tracks whenever either has stopped, so they start together; when
        // both already play, nothing changes, volumes included.
        if(!pauseMusicSource.isPlaying || !mainMusicSource.isPlaying) {
            pauseMusicSource.Play();
            mainMusicSource.Play();
            if(changeMusicVols) {
                // During the intro or with the pause menu open, the pause track is the audible
                // one; otherwise the main track is, unless fast-forward is active, in which case
                // volumes are left as they are.
                if(introMusicOn || GlobalVariables.PauseMenuOpen) {
                    pauseMusicSource.volume = GlobalVariables.MusicLevel * GlobalVariables.VolumeMultiplier;
                    mainMusicSource.volume = 0f;
                } else if(GlobalVariables.FastForwardAmount == 0f) {
                    pauseMusicSource.volume = 0f;
                    mainMusicSource.volume = GlobalVariables.MusicLevel * GlobalVariables.VolumeMultiplier;
                }
            }
        }
    }

    public void StopMusic() {
        pauseMusicSource.Stop();
        mainMusicSource.Stop();
    }

    public void PauseMusic(bool pause) {
        if(pause) {
            pauseMusicSource.Pause();
            mainMusicSource.Pause();
        } else {
            pauseMusicSource.UnPause();
            mainMusicSource.UnPause();
        }
    }

    public void PauseAllAudio(bool pause) {
        // Finds every active AudioSource in the loaded scenes, not only the three on this object,
        // so effects elsewhere are paused too.
        AudioSource[] audioSources = FindObjectsOfType(typeof(AudioSource)) as AudioSource[];
        if(pause) {
            foreach(AudioSource audio in audioSources)
                audio.Pause();
        } else {
            foreach(AudioSource audio in audioSources)
                audio.UnPause();
        }
    }

    public void SetMusicSpeed(float speed) {
        mainMusicSource.pitch = speed;
        pauseMusicSource.pitch = speed;
    }

    /// <summary>
    /// Switches to a looping FastForward clip at triple pitch and back. With intro set, the main
    /// track carries the clip while the pause track is turned down to a quarter; otherwise the
    /// roles are reversed. Turning it off restores the zone's clip to whichever track held
    /// FastForward, starts it at the other track's position so the pair stays in step, and resets
    /// both pitches to 1.
    /// </summary>
    public void SetFastForward(bool on, bool intro = false) {
        IsFastForward = on;
        if(on) {
            if(intro) {
                SetIntroVolume(0.25f);

                mainMusicSource.clip = FastForward;
                mainMusicSource.timeSamples = 0;
                mainMusicSource.loop = true;

                SetMainVolume(1f);

                mainMusicSource.pitch = 3;
                pauseMusicSource.pitch = 3;

                // Rebases the interval counter on the new clip's start so the next check doesn't
                // subtract a position taken from the replaced clip.
                prevTimeSamples = mainMusicSource.timeSamples;
                mainMusicSource.Play();
            } else {
                SetMainVolume(0.25f);

                pauseMusicSource.clip = FastForward;
                pauseMusicSource.timeSamples = 0;
                pauseMusicSource.loop = true;

                SetIntroVolume(1f);

                mainMusicSource.pitch = 3;
                pauseMusicSource.pitch = 3;

                pauseMusicSource.Play();
            }
        } else {
            // Here the main track goes back to the zone clip muted, and the pause track is made
            // audible; loop is switched off again on the restored clip.
            if(intro) {
                SetMainVolume(0f);
                SetIntroVolume(1f);
                GlobalVariables.Zone currentZone = GlobalVariables.GetCurrentZone();
                mainMusicSource.clip = MainMusicClips[(int) currentZone];
                mainMusicSource.timeSamples = pauseMusicSource.timeSamples;
                prevTimeSamples = mainMusicSource.timeSamples;
                mainMusicSource.loop = false;
                mainMusicSource.pitch = 1;
                pauseMusicSource.pitch = 1;
                mainMusicSource.Play();
            } else if(!GlobalVariables.GC.isScreenChanging()) {
                SetMainVolume(1f);
                SetIntroVolume(0f);
                GlobalVariables.Zone currentZone = GlobalVariables.GetCurrentZone();
                pauseMusicSource.clip = PauseMusicClips[(int) currentZone];
                pauseMusicSource.timeSamples = mainMusicSource.timeSamples;
                pauseMusicSource.loop = false;
                mainMusicSource.pitch = 1;
                pauseMusicSource.pitch = 1;
                pauseMusicSource.Play();
            }
        }
    }

    public void PlayUndoNoise() {
        // Random.Range with integer bounds excludes the upper bound, so any clip can be chosen;
        // the array needs at least one entry.
        soundSource.PlayOneShot(UndoNoises[Random.Range(0, UndoNoises.Length)]);
    }

    public int GetLengthInSamples() {
        return mainMusicSource.clip.samples;
    }

    /// <summary>
    /// Moves both tracks and the interval baseline to the same sample so they stay aligned; with
    /// onStart, the current zone's clips are loaded first. The position isn't checked against the
    /// clip length.
    /// </summary>
    public void SetMusicTo(int samples, bool onStart) {
        if(onStart) {
            GlobalVariables.Zone currentZone = GlobalVariables.GetCurrentZone();
            mainMusicSource.clip = MainMusicClips[(int) currentZone];
            pauseMusicSource.clip = PauseMusicClips[(int) currentZone];
        }
        prevTimeSamples = samples;
        pauseMusicSource.timeSamples = samples;
        mainMusicSource.timeSamples = samples;
    }

    /// <summary>
    /// Only clips still in the Loading state hold this up; unloaded or failed clips count as done.
    /// </summary>
    public bool IsAllMusicLoaded() {
        foreach(AudioClip clip in MainMusicClips) {
            if(clip.loadState == AudioDataLoadState.Loading) return false;
        }
        foreach(AudioClip clip in PauseMusicClips) {
            if(clip.loadState == AudioDataLoadState.Loading) return false;
        }
        return true;
    }

    /// <summary>
    /// Reads the pause track, while GetCurrentSample reads the main track; the two match only while
    /// the tracks are in step.
    /// </summary>
    public int GetMusicAt() {
        return pauseMusicSource.timeSamples;
    }

    /// <summary>
    /// Volumes are a share from 0 to 1 scaled by the player's music level and the global
    /// multiplier; SetIntroVolume does the same for the pause track.
    /// </summary>
    public void SetMainVolume(float vol) {
        mainMusicSource.volume = vol * GlobalVariables.MusicLevel * GlobalVariables.VolumeMultiplier;
    }

    public void SetIntroVolume(float vol) {
        pauseMusicSource.volume = vol * GlobalVariables.MusicLevel * GlobalVariables.VolumeMultiplier;
    }

    /// <summary>
    /// Splits the music level between the tracks: vol 0 gives all of it to the pause track and 1
    /// all of it to the main track, while 0.25 leaves the pause track at 0.75 and the main track at
    /// 0.25 of the level.
    /// </summary>
    public void CrossFadeMusicVolumes(float vol) {
        pauseMusicSource.volume = (1f - vol) * GlobalVariables.MusicLevel * GlobalVariables.VolumeMultiplier;
        mainMusicSource.volume = vol * GlobalVariables.MusicLevel * GlobalVariables.VolumeMultiplier;
    }

    /// <summary>
    /// Stores the new level and applies it at full share to the track heard in that context: the
    /// pause track in a menu and the main track otherwise. The other track keeps its volume.
    /// </summary>
    public void SetMusicLevel(int level, bool inMenu) {
        GlobalVariables.MusicLevel = level;
        if(inMenu) {
            pauseMusicSource.volume = level * GlobalVariables.VolumeMultiplier;
        } else {
            mainMusicSource.volume = level * GlobalVariables.VolumeMultiplier;
        }
    }

    /// <summary>
    /// Stores the level, tells any ChangeVolume subscribers and sets the effect source, then by
    /// default plays the pick-up sound so the new level can be heard.
    /// </summary>
    public void SetSoundLevel(int level, bool playTick=true) {
        GlobalVariables.SoundLevel = level;
        if(GlobalVariables.ChangeVolume != null) {
            GlobalVariables.ChangeVolume(level * GlobalVariables.VolumeMultiplier);
        }
        soundSource.volume = level * GlobalVariables.VolumeMultiplier;
        if(playTick) {
            PlayPickupPiece();
        }
    }

    /// <summary>
    /// Scales the stored SoundLevel by a temporary factor without storing it, so a later
    /// SetSoundLevel call replaces the result.
    /// </summary>
    public void SetSoundVolume(float level) {
        if(GlobalVariables.ChangeVolume != null) {
            GlobalVariables.ChangeVolume(level * GlobalVariables.SoundLevel * GlobalVariables.VolumeMultiplier);
        }
        soundSource.volume = level * GlobalVariables.SoundLevel * GlobalVariables.VolumeMultiplier;
    }

    public void PlayLogoNoise() {
        soundSource.PlayOneShot(LogoNoise);
    }

    public void PlayLogoClunk1() {
        soundSource.PlayOneShot(LogoClunk1);
    }

    public void PlayLogoClunk2() {
        soundSource.PlayOneShot(LogoClunk2);
    }

    public void PlayMaskSlide(int mask){
        soundSource.PlayOneShot(MaskSlides[mask]);
    }
    public void PlayPickupPiece(){
        soundSource.PlayOneShot(PickUpPiece);
    }

    public void PlayPutdownPiece(){
        soundSource.PlayOneShot(PutDownPiece);
    }

    public void PlayBadDropPiece() {
        soundSource.PlayOneShot(BadDropPiece);
    }

    public void PlayLoadingBar(){
        soundSource.PlayOneShot(LoadingBar);
    }

    public void PlayReceiverUnlock(){
        soundSource.PlayOneShot(ReceiverUnlock);
    }

    public void PlayReceiverDischarge(){
        soundSource.PlayOneShot(ReceiverDischarge);
    }

    /// <summary>
    /// -1 picks a random discharge clip; any other value indexes the array directly.
    /// </summary>
    public void PlayScreenDischarge(int soundNum=-1) {
        if(soundNum == -1) {
            soundSource.PlayOneShot(ScreenDischargeNoises[Random.Range(0,ScreenDischargeNoises.Length)]);
        } else {
            soundSource.PlayOneShot(ScreenDischargeNoises[soundNum]);
        }
    }

    public void PlayGlitchNoise() {
        soundSource.PlayOneShot(GlitchNoises[Random.Range(0,GlitchNoises.Length)]);
    }

    public void PlayGlitchNoise(int num) {
        soundSource.PlayOneShot(GlitchNoises[num]);
    }

    public void PlayFactoryNoise() {
        soundSource.PlayOneShot(FactoryNoises[Random.Range(0,FactoryNoises.Length)]);
    }

    /// <summary>
    /// Replaces the pause track's clip and plays it from the beginning; the main track is left
    /// untouched.
    /// </summary>
    public void StartGlitchIntroMusic(){
        pauseMusicSource.clip = glitchMusic;
        pauseMusicSource.time = 0;
        pauseMusicSource.Play();
    }

    /// <summary>
    /// Loads entry 1 of both music arrays without playing or moving them, so both arrays need at
    /// least two clips.
    /// </summary>
    public void SetIntroMusic(){
        pauseMusicSource.clip = PauseMusicClips[1];
        mainMusicSource.clip = MainMusicClips[1];
    }

    public void PauseIntroMusic(){
        pauseMusicSource.Pause();
    }

    public void RestartIntroMusic(){
        pauseMusicSource.Play();
    }

    public void PlayGlitchMoveNoise() {
        soundSource.PlayOneShot(GlitchMoveNoise);
    }

    /// <summary>
    /// Plays once and then sets a global flag, so further calls stay silent until
    /// GlobalVariables.MirrorFlipNoisePlayed is cleared. Calls made while the pause menu is open
    /// are dropped without setting the flag. PlayFilterOn, PlayDoorOn and PlayDoorOff follow the
    /// same rule with their own flags.
    /// </summary>
    public void PlayMirrorFlip() {
        if(!GlobalVariables.MirrorFlipNoisePlayed && !GlobalVariables.PauseMenuOpen) {
            soundSource.PlayOneShot(MirrorFlip);
            GlobalVariables.MirrorFlipNoisePlayed = true;
        }
    }

    public void PlayTesseractDrain() {
        soundSource.PlayOneShot(TesseractDrain);
    }

    public void PlayGlitchFireNoise() {
        soundSource.PlayOneShot(GlitchFireNoises[Random.Range(0,GlitchFireNoises.Length)]);
    }

    public void PlayMiniCannonFireNoise(int shotNum) {
        soundSource.PlayOneShot(MiniCannonNoises[shotNum]);
    }

    public void PlayPowerNodeSpin() {
        soundSource.PlayOneShot(PowerNodeSpinUp);
    }

    public void PlayPowerNodeFire() {
        soundSource.PlayOneShot(PowerNodeFireNoises[Random.Range(0,PowerNodeFireNoises.Length)]);
    }

    public void PlayPowerNodeExplosion() {
        soundSource.PlayOneShot(PowerNodeExplosions[Random.Range(0, PowerNodeExplosions.Length)]);
    }

    public void PlayAlarmAtPercent(float percent) {
        soundSource.PlayOneShot(AlarmNoise);
    }

    /// <summary>
    /// Returns seconds of main-track playback since the previous call, from the sample difference
    /// divided by the clip's sample rate. For a 44100-sample clip at 44100 Hz, a move from 40000 to
    /// 2000 gives -38000, which wraps to 6100, about 0.138 s.
    /// </summary>
    public float GetTimeIntervalSinceLastCheck(){
        timeSampleDiff = mainMusicSource.timeSamples - prevTimeSamples;
        prevTimeSamples = mainMusicSource.timeSamples;
        //account for music looping
        while(timeSampleDiff < 0) {
            timeSampleDiff += mainMusicSource.clip.samples;
        }
        // Frequency is the clip's samples per second; the cast to float keeps fractions of a
        // second.
        return (float) timeSampleDiff / mainMusicSource.clip.frequency;
    }

    public int GetCurrentSample() {
        return mainMusicSource.timeSamples;
    }

    public int GetFrequency() {
        return mainMusicSource.clip.frequency;
    }

    public bool IsTrackPlaying() {
        return mainMusicSource.isPlaying;
    }

    public void PlayHJEMExplosion() {
        soundSource.PlayOneShot(HJEMExplosion);
    }

    public void PlayHJEMRumble() {
        soundSource.PlayOneShot(HJEMRumble);
    }

    public void PlayFilterOn() {
        if(!GlobalVariables.FilterNoisePlayed && !GlobalVariables.PauseMenuOpen) {
            soundSource.PlayOneShot(FilterOn[Random.Range(0,FilterOn.Length)]);
            GlobalVariables.FilterNoisePlayed = true;
        }
    }

    public void PlayFilterOff() {

    }

    public void PlayDoorOn() {
        if(!GlobalVariables.DoorOnNoisePlayed && !GlobalVariables.PauseMenuOpen) {
            soundSource.PlayOneShot(DoorOnNoise);
            GlobalVariables.DoorOnNoisePlayed = true;
        }
    }

    public void PlayDoorOff() {
        if(!GlobalVariables.DoorOffNoisePlayed && !GlobalVariables.PauseMenuOpen) {
            soundSource.PlayOneShot(DoorOffNoise);
            GlobalVariables.DoorOffNoisePlayed = true;
        }
    }

    public void PlayFadeIn() {
        soundSource.PlayOneShot(FadeIn);
    }

    public void PlayCameraNoise() {
        soundSource.PlayOneShot(CameraNoise);
    }

    public void PlayLightSwitchNoise(bool lightsOut) {
        if(lightsOut) {
            soundSource.PlayOneShot(LightsClickOff);
        } else {
            soundSource.PlayOneShot(LightsClickOn);
        }
    }

    public void PlayFinalCursorGrowNoise() {
        soundSource.PlayOneShot(CursorGrowNoise);
    }

    /// <summary>
    /// Puts the outro on the main track from its start at full share; the pause track keeps
    /// whatever it is playing.
    /// </summary>
    public void StartOutroMusic() {
        mainMusicSource.clip = OutroMusic;
        mainMusicSource.timeSamples = 0;
        SetMainVolume(1f);
        mainMusicSource.Play();
    }

    public void PlayHeartbeat(bool single=false) {
        if(single) {
            soundSource.PlayOneShot(HeartbeatSingle);
        } else {
            soundSource.PlayOneShot(HeartbeatNoise);
        }
    }

    public void PlaySinisterRumbling() {
        soundSource.PlayOneShot(SinisterRumbling);
    }

    public void PlayWorldMapFire() {
        soundSource.PlayOneShot(WorldMapFire);
    }

    public void PlayWorldMapHit() {
        soundSource.PlayOneShot(WorldMapHit);
    }

    public void PlayHintFire() {
        soundSource.PlayOneShot(HintFire);
    }

    public void PlayHintHit() {
        soundSource.PlayOneShot(HintHit);
    }

    public void PlayHintActive() {
        soundSource.PlayOneShot(HintActive);
    }

    /// <summary>
    /// First step of a map transition: the main track starts the destination zone's pause clip at
    /// the pause track's position, wrapped with % into the new clip's length, so the new music
    /// joins in step. Volumes are not changed here.
    /// </summary>
    public void SetUpForZoneChangeViaMap(GlobalVariables.Zone endZone) {
        mainMusicSource.clip = PauseMusicClips[(int) endZone];
        mainMusicSource.timeSamples = pauseMusicSource.timeSamples % PauseMusicClips[(int) endZone].samples;
        mainMusicSource.Play();
        Debug.Log("mainMusicSource.timeSamples: " + mainMusicSource.timeSamples);
    }

    /// <summary>
    /// Second step: target is the later of the two positions wrapped into the destination main
    /// clip's length, so positions 90000 and 90200 with an 88200-sample clip give 2000. The pause
    /// track takes over the destination pause clip from the main track, and the main track gets the
    /// destination main clip, both started at target.
    /// </summary>
    public void FinaliseZoneChangeViaMap(GlobalVariables.Zone endZone) {
        int target = Mathf.Max(mainMusicSource.timeSamples, pauseMusicSource.timeSamples) % MainMusicClips[(int) endZone].samples;
        pauseMusicSource.clip = mainMusicSource.clip;
        pauseMusicSource.timeSamples = target;
        pauseMusicSource.Play();
        mainMusicSource.clip = MainMusicClips[(int) endZone];
        mainMusicSource.timeSamples = target;
        mainMusicSource.Play();
        Debug.Log("mainMusicSource.timeSamples: " + mainMusicSource.timeSamples);
    }

    /// <summary>
    /// First step of a gate transition: the pause track starts the destination zone's main clip at
    /// the main track's position, wrapped into that clip's length.
    /// </summary>
    public void SetUpForZoneChangeViaGate(GlobalVariables.Zone endZone) {
        pauseMusicSource.clip = MainMusicClips[(int) endZone];
        pauseMusicSource.timeSamples = mainMusicSource.timeSamples % MainMusicClips[(int) endZone].samples;
        pauseMusicSource.Play();
        Debug.Log("mainMusicSource.timeSamples: " + mainMusicSource.timeSamples);

    }

    /// <summary>
    /// Second step: the main track takes over the destination main clip from the pause track, and
    /// the pause track gets the destination pause clip, both at the same wrapped target. The
    /// cross-fade then makes only the main track audible.
    /// </summary>
    public void FinaliseZoneChangeViaGate(GlobalVariables.Zone endZone) {
        Debug.Log("Before – mainMusicSource.timeSamples: " + mainMusicSource.timeSamples);
        int target = Mathf.Max(mainMusicSource.timeSamples, pauseMusicSource.timeSamples) % MainMusicClips[(int) endZone].samples;
        mainMusicSource.clip = pauseMusicSource.clip;
        mainMusicSource.timeSamples = target;
        mainMusicSource.Play();
        pauseMusicSource.clip = PauseMusicClips[(int) endZone];
        pauseMusicSource.timeSamples = target;
        pauseMusicSource.Play();
        CrossFadeMusicVolumes(1f);
        Debug.Log("After – mainMusicSource.timeSamples: " + mainMusicSource.timeSamples);
    }

    /// <summary>
    /// Swaps both clips to the destination zone without setting position, starting playback or
    /// changing volume.
    /// </summary>
    public void InstantlySwitchMusic(GlobalVariables.Zone endZone) {
        mainMusicSource.clip = MainMusicClips[(int) endZone];
        pauseMusicSource.clip = PauseMusicClips[(int) endZone];
    }
}
