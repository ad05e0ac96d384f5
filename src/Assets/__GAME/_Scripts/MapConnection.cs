/*
 * Connects two locations, with visibility flags; OnValidate assigns a hash from a new GUID when
 * the hash is zero.
 */
using UnityEngine;

public class MapConnection : ScriptableObject 
{
    public int hash;

    public Location locA;
    public Location locB;

    public bool visible;
    public bool startVisible;

    public void Rehash()
    {
        hash = Animator.StringToHash(System.Guid.NewGuid().ToString());
    }

    private void OnValidate()
    {
        if (hash == 0) Rehash();
    }
}
