/// <summary>
/// Front, back, left and right directions, plus a NULL member.
/// </summary>
public enum Direction
{
	FRONT,
	BACK,
	LEFT,
	RIGHT,
	NULL
}
