/*
 * Keeps a mute button's sprite in step with a GameValues flag, checked every frame. The
 * GameObject's name picks the flag: "MuteSFX" uses the sound-effects flag, and any other name uses
 * the music flag.
 */
using UnityEngine;
using UnityEngine.UI;
public class AudioButton : MonoBehaviour
{
    private Image image;
    [SerializeField] private Sprite muteMusicActive;
    [SerializeField] private Sprite muteMusicDeactive;
    [SerializeField] private Sprite muteSFXActive;
    [SerializeField] private Sprite muteSFXDeactive;
  
    void Start()
    {
        image = GetComponent<Image>();
    }

    void Update()
    {
        // The same name check is in ToggleMute, so the sprite always shows the flag that a click
        // changes.
        if (this.gameObject.name == "MuteSFX")
        {
            if (GameValues.isSFXmuted)
                image.sprite = muteSFXActive;
            else
                image.sprite = muteSFXDeactive;
        }
        else
        {
            if (GameValues.isMusicMuted)
                image.sprite = muteMusicActive;
            else
                image.sprite = muteMusicDeactive;
        }
    }

    /// <summary>
    /// Called by the button's onClick: turns over the flag this button shows.
    /// </summary>
    public void ToggleMute()
    {
        if (this.gameObject.name == "MuteSFX")
            GameValues.isSFXmuted = !GameValues.isSFXmuted;
        else
            GameValues.isMusicMuted = !GameValues.isMusicMuted;
    }
}
