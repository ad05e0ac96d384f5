/*
 * Base asset type that reports whether an object should currently be marked.
 */
using UnityEngine;

public abstract class MarkableScriptableObject : ScriptableObject
{
    public abstract bool Markable();
}
