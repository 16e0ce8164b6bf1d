using System.Collections.Generic;

public static class Shuffler
{
	/// <summary>
	/// Shuffles list in place (Fisher-Yates) with UnityEngine.Random.
	/// </summary>
	public static void Shuffle<T>(IList<T> list)
	{
		for (int i = list.Count - 1; i > 0; i--)
		{
			// Range(int, int) excludes its max, so j is in [0, i].
			int j = UnityEngine.Random.Range(0, i + 1);
			T temp = list[i];
			list[i] = list[j];
			list[j] = temp;
		}
	}
}
