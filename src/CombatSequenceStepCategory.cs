/// <summary>
/// Splits combat sequence steps into actions and reactions to them.
/// </summary>
public enum CombatSequenceStepCategory
{
	ACTION,
	REACTION
}
