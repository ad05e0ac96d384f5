/*
 * Event asset that sets one glossary paragraph's visibility by index, which can hide a paragraph
 * as well as show it.
 */
using UnityEngine;

[Name("Glossary/Update Entry")]
public class UpdateGlossaryEntry : GameEvent
{
	public GlossaryEntry glossaryEntry;

	/// <summary>
	/// Used directly as a list index, so it must be set to a valid paragraph position.
	/// </summary>
	public int paragrapthIndex = -1;
	public bool paragrapthVisible = true;

	public override void Execute()
	{
		var paragraph = glossaryEntry.paragraphs[paragrapthIndex];
		glossaryEntry.paragraphs[paragrapthIndex].visible = paragrapthVisible;
	}
}
