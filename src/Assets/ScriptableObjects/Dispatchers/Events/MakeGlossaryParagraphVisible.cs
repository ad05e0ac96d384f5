/*
 * Event asset that reveals one paragraph of a glossary entry and marks the entry updated.
 */
using UnityEngine;

[Name("Glossary/Make Glossary Paragraph Visible")]
public class MakeGlossaryParagraphVisible : GameEvent
{
	public GlossaryEntry glossaryEntry;
	/// <summary>
	/// The default of -1 fails the range check, so nothing happens until an index is set.
	/// </summary>
	public int index = -1;

	public override void Execute()
	{
		// Out-of-range indexes do nothing. For example, with 3 paragraphs, index 3 leaves the
		// entry untouched, including its updated flag.
		if (index >= 0 && index < glossaryEntry.paragraphs.Count)
		{
			glossaryEntry.updated = true;
			glossaryEntry.paragraphs[index].visible = true;
		}
	}
}
