/// <summary>
/// Classifies a character as hero, enemy, NPC, ally, or default.
/// </summary>
public enum CharacterType
{
	HERO,
	ENEMY,
	NPC,
	ALLY,
	DEFAULT
}
