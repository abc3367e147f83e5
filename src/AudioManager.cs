/*
 * Holds shared audio sources, reachable through a static instance set in Awake.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public AudioSource[] AudioList;
    public static AudioManager inst;
    void Awake()
    {
        inst = this;
    }
}
