/*
 * Device bit flags where None is 1, not 0, so it counts as a set bit.
 */
using System;

[Flags]
public enum InputDeviceType
{
	None = 1,
	Mouse = 2,
	Xbox = 4,
	Playstation = 8,
	Joycon = 0x10
}
