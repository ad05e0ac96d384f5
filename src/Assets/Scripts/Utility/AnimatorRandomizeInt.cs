/*
 * On each enable, sets the Animator integer parameter named by s to a random value.
 */
using UnityEngine;

public class AnimatorRandomizeInt : MonoBehaviour
{
    [SerializeField]
    private string s = string.Empty;
    [SerializeField]
    private int min;
    [SerializeField]
    private int max;

    [SerializeField]
    private Animator anim;

    private void OnEnable()
    {
        // The int Random.Range excludes its upper bound, so max + 1 makes max reachable: min 0 and
        // max 2 give 0, 1 or 2.
        anim.SetInteger(s, Random.Range(min, max + 1));
    }

    private void OnValidate()
    {
        anim = GetComponent<Animator>();
    }
}
