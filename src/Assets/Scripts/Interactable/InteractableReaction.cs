/*
 * A component that only holds a reference to one Reaction asset.
 */
using UnityEngine;

public class InteractableReaction : MonoBehaviour
{
    public Reaction reaction;
}
