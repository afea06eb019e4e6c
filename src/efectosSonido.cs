/*
 * Plays the clips in turn on this object's AudioSource, the first after a random 0 to 5 seconds
 * plus espera, and each later one espera seconds after the previous clip ends.
 */
using System;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine;
using SpiffyBit.Localization;

public class efectosSonido : MonoBehaviour
{
    public AudioClip[] clips;
    private AudioSource audioSource;
    public float espera;
    public float ultimaVezToco;

    public int toco;
    // Start is called before the first frame update
    void Start()
    {
        toco = 0;
        ultimaVezToco = Time.time + UnityEngine.Random.Range(0f, 5f);
        audioSource = GetComponent<AudioSource>();
    }

    // Update is called once per frame
    void Update()
    {

        if (clips.Length != 0) {
            if (!audioSource.isPlaying && ultimaVezToco + espera < Time.time)
            {

                // The index runs one ahead of toco, so with three clips the order is 1, 2, 0;
                // folding toco past 10 keeps the order.
                audioSource.clip = clips[(toco + 1) % clips.Length];
                audioSource.Play();
                toco++;
                if (toco > 10) {
                    toco = toco % clips.Length;
                }
                ultimaVezToco = Time.time + audioSource.clip.length;
            }
        }
    }
}
