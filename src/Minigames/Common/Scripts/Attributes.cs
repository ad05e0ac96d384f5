/*
 * Declares five parameterless PropertyAttribute markers that hold no data; only ReadOnlyAttribute
 * is limited by AttributeUsage to fields.
 */
using System;
using UnityEngine;

public class ButtonAttribute : PropertyAttribute
{
	public ButtonAttribute() {}
}

public class HidePublicAttribute : PropertyAttribute
{
	public HidePublicAttribute() {}
}

[AttributeUsage(AttributeTargets.Field)]
public class ReadOnlyAttribute : PropertyAttribute
{
	public ReadOnlyAttribute() {}
}

public class ShowPrivateAttribute : PropertyAttribute
{
	public ShowPrivateAttribute() {}
}

public class ToggleAttribute : PropertyAttribute
{
	public ToggleAttribute() {}
}
