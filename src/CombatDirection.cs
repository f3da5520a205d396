/*
 * Combat directions: four compass points plus hit-direction and menu-voice entries.
 */
using UnityEngine;

[System.Serializable]
public enum CombatDirection
{
	NORTH,
	EAST,
	SOUTH,
	WEST,
	HIT_DIRECTION,
	MENUVOICE,
}
