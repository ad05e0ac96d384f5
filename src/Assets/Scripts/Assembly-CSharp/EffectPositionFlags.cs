/*
 * Effect placement bit flags; each is a distinct power of two, so they combine with bitwise or.
 */
using System;

[Flags]
public enum EffectPositionFlags
{
	UnitCenter = 1,
	CameraRotation = 2,
	CasterRotation = 4,
	OneForEachUnit = 8,
	CasterDirection = 0x10,
	DirectionAligned = 0x20
}
