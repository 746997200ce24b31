/*
 * Names the boss's separate sections: the mouth, two bottom corners, and matching right and left
 * side pieces.
 */
namespace StellarAttack.Actors.Enemies
{
	internal enum BossParts
	{
		Mouth,

		BottomRight,
		BottomLeft,

		RightSide,
		RightEmitter,
		RightClaw,
		RightSaw,
		RightSawDoor,
		RightTop,

		LeftSide,
		LeftEmitter,
		LeftClaw,
		LeftSaw,
		LeftSawDoor,
		LeftTop
	}
}
