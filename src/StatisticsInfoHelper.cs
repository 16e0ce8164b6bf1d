/*
 * Turns player stats into coarse range strings for analytics. GetInfos looks up each requested
 * name in a static table of getters, and each getter reads a value from ModelManager and buckets
 * it with CreateRangedString using its own step size. The GetRangedSet overloads bucket values
 * separately into "ranged_"-prefixed key/value pairs, taking the step from GetRangeSize when none
 * is given. DictionaryFactory gathers those pairs into a dictionary.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using Telreto;
using Telreto.FxR;

public class StatisticsInfoHelper
{
	/// <summary>
	/// Maps the public info names to their getters; GetInfos rejects any name that is missing here.
	/// </summary>
	private static Dictionary<string, Func<object>> _getInfoFuncTable = new Dictionary<string, Func<object>>()
	{
	{ "ap", GetAp },
	{ "ap_cool_time", GetApCoolTime },
	{ "ruby", GetRuby },
	{ "crystal", GetCrystal },
	{ "game_friend_count", GetGameFriendCount },
	{ "total_friend_count", GetTotalFriendCount },
	{ "invited_count", GetInvitedCount },
	{ "revival", GetRevivalCount },
	{ "berserk", GetBerserkCount },
	{ "shield", GetShieldCount },
	{ "rubyplus", GetRubyplusCount },
	{ "magnet", GetMagnetCount },
	{ "character_count", GetCharacterCount },
	{ "weapon_count", GetWeaponCount },
	{ "gotcha_s_count", GetCountOfSRankGotcha },
	{ "gotcha_a_count", GetCountOfARankGotcha },
	{ "gotcha_weapon_count", GetCountOfWeaponGotcha },
	{ "gotcha_char_count", GetCountOfCharacterGotcha },
	};
	
	
	public static Hashtable GetInfos( params string[] infoTypes )
	{
		Hashtable param_info = new Hashtable();
		foreach ( string type in infoTypes )
		{
			// Null or unknown names are logged as warnings and left out, so the result holds only
			// valid names. A repeated name is evaluated again and overwrites its own entry.
			if ( type != null && _getInfoFuncTable.ContainsKey( type ) )
			{
				param_info[type] = _getInfoFuncTable[type].Invoke();
			}
			else
				Debug.LogWarning(string.Format( "{0} is not valid type.", type ));
		}
		
		return param_info;
	}

	/// <summary>
	/// Bands a count into steps. Zero gives "0"; for a positive value the lower bound is (value /
	/// stepSize) * stepSize, raised to at least 1, and the band spans stepSize numbers. For value 7
	/// and step 5 that gives "5~9".
	/// </summary>
	public static string CreateRangedString( int value, int stepSize )
	{
		if ( value == 0 )
			return "0";

		int min;
		// Integer division truncates toward zero, so a negative value steps one band lower to get
		// its lower bound.
		if ( value > 0 )
			min = Math.Max( 1, ( value / stepSize ) * stepSize );
		else
			min = ( ( value / stepSize ) - 1 ) * stepSize + 1;

		int max = min + stepSize - 1;
		return string.Format( "{0}~{1}", min, max );
	}

	
	/// <summary>
	/// Float variant: the lower bound is the truncated quotient times the step, and the band is one
	/// full step wide, printed with two decimals. For 45.5 and step 30, the quotient 1.516
	/// truncates to 1, giving "30.00~60.00". Zero and negative values take the second branch, one
	/// step below the truncated quotient.
	/// </summary>
	public static string CreateRangedString( float value, float stepSize )
	{
		float min = 0;
		if ( value > 0 )
			min = (int)(value / stepSize) * stepSize;
		else
			min = ((int)(value / stepSize) - 1) * stepSize;
		
		float max = min + stepSize;
		return string.Format( "{0:F2}~{1:F2}", min, max );
	}
	
	#region GetInfo Functions
	private static object GetInvitedCount()
	{
		int invitedCount = ModelManager.Instance.FriendsStorage.InvitedCount;
		return CreateRangedString( invitedCount, 10 );
	}
	
	private static object GetAp()
	{
		int ap = ModelManager.Instance.ApModel.Ap.Value;
		return CreateRangedString( ap, 5 );
	}
	
	private static object GetApCoolTime()
	{
		// The AP timer is a double and is narrowed to float to use the float overload.
		double apCoolTime = ModelManager.Instance.ApModel.ApGetTimer;
		return CreateRangedString( (float)apCoolTime, 30 );
	}
	
	private static object GetRuby()
	{
		int ruby = ModelManager.Instance.UserDataStorage.Money;
		return CreateRangedString( ruby, 100 );
	}
	
	private static object GetCrystal()
	{
		int crystal = ModelManager.Instance.UserDataStorage.Cash;
		return CreateRangedString( crystal, 10 );
	}
	
	private static object GetGameFriendCount()
	{
		int gameFriendCount = ModelManager.Instance.FriendsStorage.Friends.Count;
		return CreateRangedString( gameFriendCount, 10 );
	}
	
	private static object GetTotalFriendCount()
	{
		// Counts both friend lists together, in bands of 30.
		int totalFriendCount = ModelManager.Instance.FriendsStorage.Friends.Count
			+ ModelManager.Instance.FriendsStorage.InviteFriends.Count;
		return CreateRangedString( totalFriendCount, 30 );
	}
	
	private static object GetRevivalCount()
	{
		int revivalCount = ModelManager.Instance.ItemStorage.RevivalCount;
		return CreateRangedString( revivalCount, 5 );
	}
	
	private static object GetBerserkCount()
	{
		int berserkCount = ModelManager.Instance.ItemStorage.BerserkCount;
		return CreateRangedString( berserkCount, 5 );
	}
	
	private static object GetShieldCount()
	{
		int shieldCount = ModelManager.Instance.ItemStorage.ShieldCount;
		return CreateRangedString( shieldCount, 5 );
	}
	
	private static object GetRubyplusCount()
	{
		int rubyplusCount = ModelManager.Instance.ItemStorage.RubyplusCount;
		return CreateRangedString( rubyplusCount, 5 );
	}
	
	private static object GetMagnetCount()
	{
		int magnetCount = ModelManager.Instance.ItemStorage.MagnetCount;
		return CreateRangedString( magnetCount, 5 );
	}
	
	private static object GetCharacterCount()
	{
		int count = ModelManager.Instance.InventoryStorage.Actors.Count;
		return CreateRangedString( count, 5 );
	}
	
	private static object GetWeaponCount()
	{
		int count = ModelManager.Instance.InventoryStorage.Weapons.Count;
		return CreateRangedString( count, 5 );
	}
	
	/// <summary>
	/// Applies the same predicate to the bronze, silver and gold lists and adds up the three match
	/// counts.
	/// </summary>
	private static int GetGotchaCount( Func<GotchaModel, bool> checkFunc )
	{
		int count = 0;
		GotchaStorage gotchaModel = ModelManager.Instance.GotchaStorage;
		
		count += gotchaModel.BronzeGotchaModelList.Count( checkFunc );
		count += gotchaModel.SilverGotchaMomdelList.Count( checkFunc );
		count += gotchaModel.GoldGotchaModelList.Count( checkFunc );
		return count;
	}
	
	private static object GetGotchaCountByRank( string rank )
	{
		// The rank is lowercased before the comparison, so callers pass lowercase letters and both
		// "S" and "s" count.
		return GetGotchaCount( o => { return o.Rank.ToLower() == rank; } );
	}
	
	private static object GetCountOfSRankGotcha()
	{
		return GetGotchaCountByRank( "s" );
	}
	
	private static object GetCountOfARankGotcha()
	{
		return GetGotchaCountByRank( "a" );
	}
	
	private static object GetGotchaCountByType( GotchaType gotchaType )
	{
		return GetGotchaCount( o => { return o.GotchaType == gotchaType; } );
	}
	
	private static object GetCountOfWeaponGotcha()
	{
		return GetGotchaCountByType( GotchaType.WEAPON );
	}
	
	private static object GetCountOfCharacterGotcha()
	{
		return GetGotchaCountByType( GotchaType.ACTOR );
	}
	
	#endregion
	
	#region Ranged Info Values
	
	/// <summary>
	/// Takes the step from GetRangeSize by matching the name.
	/// </summary>
	public static KeyValuePair<string, string> GetRangedSet( string name, int value )
	{
		return GetRangedSet( name, value, GetRangeSize( name ) );
	}
	
	public static KeyValuePair<string, string> GetRangedSet( string name, double value )
	{
		// Converts the int step to double through its string form and then uses the double
		// overload.
		return GetRangedSet( name, value, double.Parse( GetRangeSize( name ).ToString() ) );
	}
	
	/// <summary>
	/// The key is "ranged_" plus the name, and the value runs from the step-aligned floor to one
	/// below the next step. For name "ap", value 12 and step 5: 12 / 5 = 2, so the pair is "10~14"
	/// under "ranged_ap".
	/// </summary>
	public static KeyValuePair<string, string> GetRangedSet( string name, int value, int rangeSize )
	{
		string key = "ranged_" + name;
		string val = string.Format ("{0}~{1}",
			(value / rangeSize) * rangeSize,
			((value / rangeSize) + 1) * rangeSize - 1);
		return new KeyValuePair<string, string>( key, val );
	}
	
	public static KeyValuePair<string, string> GetRangedSet( string name, long value, long rangeSize )
	{
		string key = "ranged_" + name;
		string val = string.Format( "{0}~{1}",
		                           ( value / rangeSize ) * rangeSize,
		                           ( ( value / rangeSize ) + 1 ) * rangeSize - 1 );
		return new KeyValuePair<string, string>( key, val );
	}
	
	/// <summary>
	/// The value and the step are truncated to int before dividing, so 12.7 with step 5 also falls
	/// in 10 to 14. Only the final products use the float step.
	/// </summary>
	public static KeyValuePair<string, string> GetRangedSet( string name, float value, float rangeSize )
	{
		string key = "ranged_" + name;
		string val = string.Format( "{0}~{1}",
		                           ((int)value / (int)rangeSize) * rangeSize,
		                           ( ( (int)value / (int)rangeSize ) + 1 ) * rangeSize - 1.0f );
		return new KeyValuePair<string, string>( key, val );
	}
	
	public static KeyValuePair<string, string> GetRangedSet( string name, double value, double rangeSize )
	{
		string key = "ranged_" + name;
		string val = string.Format( "{0}~{1}",
		                           ((int)value / (int)rangeSize) * rangeSize,
		                           ( ( (int)value / (int)rangeSize ) + 1 ) * rangeSize - 1.0 );
		return new KeyValuePair<string, string>( key, val );
	}
	
	/// <summary>
	/// Keeps the first pair for each key and drops any later pair with the same key.
	/// </summary>
	public static Dictionary<string, string> DictionaryFactory( KeyValuePair<string, string>[] pairs )
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		
		for ( int i=0; i<pairs.Length; ++i )
			if ( !dictionary.ContainsKey( pairs[i].Key ) )
				dictionary.Add( pairs[i].Key, pairs[i].Value );

		return dictionary;
	}
	
	/// <summary>
	/// Picks a step by testing the name for each lowercased award name in this order, and the first
	/// match wins. Any name containing "ap" gets 5 before the later checks run, and a name matching
	/// nothing also gets 5.
	/// </summary>
	private static int GetRangeSize(string type)
		{
		// type 형식이 Ap.ActRecoveryCount 이런식으로 들어온다
		// 일단 현재 쓰이는 타입들의 각각의 RangeSize 첫부분에 정의된 어트리뷰트 이름 순서대로 매칭됨
		// 참조) 클라이언트,서버,DB 종속적인 구조임
		if (type.Contains (AwardTypeEnum.Ap.ToString ().ToLower ()))
			return 5;
		else if (type.Contains (AwardTypeEnum.Berserk.ToString ().ToLower ()))
			return 3;
		else if (type.Contains (AwardTypeEnum.Cash.ToString ().ToLower ()))
			return 20;
		else if (type.Contains (AwardTypeEnum.Money.ToString ().ToLower ()))
			return 500;
		else if (type.Contains (AwardTypeEnum.Revival.ToString ().ToLower ()))
			return 3;
		else if (type.Contains (AwardTypeEnum.Shield.ToString ().ToLower ()))
			return 3;
		else if (type.Contains (AwardTypeEnum.Rubyplus.ToString ().ToLower ()))
			return 3;
		else if (type.Contains (AwardTypeEnum.Magnet.ToString ().ToLower ()))
			return 3;
		else if (type.Contains (AwardTypeEnum.Present_point.ToString ().ToLower ()))
			return 100;
		//gotcha
		else if (type.Contains (AwardTypeEnum.Gotcha_Mileage.ToString ().ToLower ()))
			return 5;
		else if (type.Contains (AwardTypeEnum.Present_point.ToString ().ToLower ()))
			return 10;
		else 
			return 5;
		
	}
	
	#endregion
}
