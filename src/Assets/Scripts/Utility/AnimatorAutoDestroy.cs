/*
 * Destroys its GameObject once the Animator's current state length has passed after Start.
 */
using UnityEngine;

public class AnimatorAutoDestroy : MonoBehaviour
{
    void Start()
    {
        Animator anim = GetComponent<Animator>();
        Destroy(gameObject, anim.GetCurrentStateLength());
    }
}
