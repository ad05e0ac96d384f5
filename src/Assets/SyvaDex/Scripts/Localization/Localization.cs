/*
 * Asset loaded from Resources as the main list of localized strings.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Objects/Localization")]
public class Localization : ScriptableObject
{
	public List<LocalizedString> localizedStrings = new List<LocalizedString>();
}
