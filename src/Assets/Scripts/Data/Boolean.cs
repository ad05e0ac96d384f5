/*
 * Saved flag asset whose markable state is its current value and which can be reset to its
 * starting value.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Objects/Boolean")]
public class Boolean : MarkableScriptableObject
{
    public int hash;
    public string identifier;
    public bool isTrue;
    public bool startsTrue;

    public override bool Markable()
    {
        return isTrue;
    }

    public void OnReset()
    {
        // Resetting restores the value the flag starts with.
        isTrue = startsTrue;
    }
}
