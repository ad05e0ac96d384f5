/*
 * Asset holding one dialogue's hash, identifier and localized strings.
 */
using System.Collections.Generic;
using UnityEngine;

public class DialogueLines : ScriptableObject
{
	public int dialogueHash;

	public string dialogueIdentifier;

	public List<LocalizedString> localizedStrings = new List<LocalizedString>();
}
