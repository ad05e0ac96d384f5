/*
 * Event asset that sets a glossary entry's Visible property to true.
 */
using UnityEngine;

[Name("Glossary/Make Glossary Entry Visible")]
public class MakeGlossaryEntryVisible : GameEvent
{
	public GlossaryEntry entry;

	public override void Execute()
	{
		entry.Visible = true;
	}
}
