/*
 * Plays named music and sound-effect clips through two AudioSources, with the clips looked up in
 * arrays set in the Inspector. One instance is kept across scene loads, and every frame it copies
 * the mute flags from GameValues onto both sources.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AudioManager : MonoBehaviour
{
    public static AudioManager instance;
    public Sounds[] musicSounds, sfxSounds;

    public AudioSource musicSource;
    public AudioSource sfxSource;

  

    /// <summary>
    /// Music for the current GameMode starts before the instance check. The first instance survives
    /// scene loads, and any later one destroys its own GameObject.
    /// </summary>
    private void Awake()
    {
        if (GameValues.GameMode == "normal")
            PlayMusic("ThemSong");
        if(GameValues.GameMode == "battle")
            PlayMusic("BattleModeSong");

        if (instance == null)
        {
            instance = this;
            // dont destory on load 
            DontDestroyOnLoad(this.gameObject);

        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    void Update()
    {
        UpdateMuteState();
        string seceneName = SceneManager.GetActiveScene().name;
        if (seceneName == "GamePlay")
        {
            return;
        }
        else if(seceneName == "MainMenu")
        {
            Destroy(this.gameObject);
        }

    }

    public void PlayMusic(string name)
    {
        // Array.Find returns the first entry with a matching name, or null when none matches,
        // which leads to the error log below.
        Sounds s = System.Array.Find(musicSounds, x => x.name == name);

        if(s == null)
        {
            Debug.LogError("Sond not found");
        }
        else
        {
            musicSource.clip = s.clip;
            musicSource.mute = GameValues.isMusicMuted;
            musicSource.Play();
        }
    }

    public void StopMusic()
    {
        // Stopped, not muted: UpdateMuteState sets the mute flag from GameValues every frame.
        musicSource.Stop();
    }
    public void PlaySFX(string name)
    {
        Sounds s = System.Array.Find(sfxSounds, x => x.name == name);

        if (s == null)
        {
            Debug.LogError("Sound Not Found");
        }
        else
        {
            sfxSource.clip = s.clip;
            sfxSource.mute = GameValues.isSFXmuted;
            // PlayOneShot lets a new effect play over one that is still sounding on the same
            // source.
            sfxSource.PlayOneShot(sfxSource.clip);
        }
    }

    private void UpdateMuteState()
    {
        musicSource.mute = GameValues.isMusicMuted;
        sfxSource.mute = GameValues.isSFXmuted;
    }
}
