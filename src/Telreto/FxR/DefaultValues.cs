/*
 * Holds fallback values for an actor and for a weapon, each covering the same four stats: attack,
 * speed, range and critical.
 */
namespace Telreto.FxR
{
	public class DefaultValues
	{
		public static class DefaultActor
		{
			public const float Attack = 0;
			public const float Speed = 100;
			public const float Range = 1;
			public const float Critical = 0;
		}

		public static class DefaultWeapon
		{
			public const float Attack = 10;
			public const float Speed = 0.28f;
			public const float Range = 1;
			public const float Critical = 20;
		}
	}
}
