/*
 * A named audio clip; Scenes fills AudioManager's musicSounds and sfxSounds with these.
 */
using UnityEngine;

[System.Serializable]
public class Sounds
{
    public string name;
    public AudioClip clip;
}
