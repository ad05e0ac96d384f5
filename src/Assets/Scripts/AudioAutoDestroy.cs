/*
 * Destroys its GameObject once the AudioSource's clip length has passed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioAutoDestroy : MonoBehaviour
{
    [SerializeField]
    private AudioSource audioSource;

    private IEnumerator Start()
    {
        yield return new WaitForSeconds(audioSource.clip.length);
        Destroy(gameObject);
    }

    private void OnValidate()
    {
        // Editor-time lookup overwrites the field with this object's own AudioSource.
        audioSource = GetComponent<AudioSource>();
    }
}
