/*
 * Game mode are incrementing.
 **/

public enum EGameMode
{
	/// <summary>
	/// Values are implicit from zero, so reordering changes the integer of every mode.
	/// </summary>
	splash,
	menu,
	game,
	tutorial
}
