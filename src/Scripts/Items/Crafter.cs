/*
 * Asset holding a recipe list and a flag marking the crafter as a cook.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Crafter", menuName = "Scriptable Objects/Crafter")]
public class Crafter : ScriptableObject
{
    public bool isCook;
    public List<Recipe> recipes = new List<Recipe>();
}
