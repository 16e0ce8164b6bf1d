/// <summary>
/// Shared definitions.
/// </summary>
public static class Def
{
	/// <summary>
	/// Range of the party check levels (the party table's numbered entries) that
	/// PartyStorage.GetPartyList walks; a level is the member count a bonus needs, the party being
	/// the three slot heroes and the helper friend.
	/// </summary>
	public enum PartyCheckType
	{
		PARTY_MIN = 2,
		PARTY_MAX = 4
	}
}
