/// <summary>
/// Floor surface materials, such as grass, mud, stone and snow.
/// </summary>
public enum FloorTypes
{
	GRASS,
	MUD,
	STONE,
	SAND,
	WET,
	SOIL,
	WOOD,
	SNOW,
	ROCK,
	FROZEN,
	PEBBLE
}
