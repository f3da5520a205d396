/// <summary>
/// Serializable kinds of combat sequence step, including NONE and CYCLE.
/// </summary>
[System.Serializable]
public enum CombatSequenceStepType
{
	WATCHFUL,
	ARM,
	ATTACK,
	PUSHBACK,
	HURT,
	DIE,
	SOUND,
	RIPOSTE,
	PROTECTED,
	INTRO,
	NONE,
	CYCLE
}
