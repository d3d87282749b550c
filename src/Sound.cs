/*
 * Inspector settings for one named audio clip, plus a hidden runtime AudioSource.
 */
using UnityEngine;

[System.Serializable]
public class Sound
{
    public string name;
    public AudioClip clip;

    [Range(0f, 1f)]
    public float volume;

    [Range(.1f, 10f)]
    public float pitch;

    public bool loop;

    [HideInInspector]
    public AudioSource source;
}
