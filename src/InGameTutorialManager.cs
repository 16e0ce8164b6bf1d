/// <summary>
/// In-game tutorial bookkeeping; SCENEIDX numbers the scenes the saved "Tutorial_Progress" pref
/// refers to.
/// </summary>
public static class InGameTutorialManager
{
	public enum SCENEIDX
	{
		MainScene = 0,
	}
}
