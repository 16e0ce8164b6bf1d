/*
 * Turns game enums into localized text through TextManager, using keys such as "Message.ItemType."
 * plus the enum name passed through ToUpperStart. It also maps a few reward type names to sprite
 * names.
 */
namespace Telreto.FxR
{
	public static class EnumToText
	{
		public static string AwardTypeToString(AwardTypeEnum type)
		{
			return TextManager.Instance["Message.ItemType." + type.ToString().ToUpperStart()];
		}

		public static string RewardTypeToString(RewardType type)
		{
			return TextManager.Instance["Message.ItemType." + type.ToString().ToUpperStart()];
		}

		/// <summary>
		/// Picks a counting-unit text key for each group of award types; any type not listed falls
		/// to the Default key.
		/// </summary>
		public static string EaTypeToString(AwardTypeEnum type)
		{
			switch (type)
			{
				case AwardTypeEnum.Image:
				case AwardTypeEnum.Ap:
				case AwardTypeEnum.Gotcha_ticket:
					return TextManager.Instance["Message.ItemEa.Ticket"];
				case AwardTypeEnum.Character:
					return TextManager.Instance["Message.ItemEa.Men"];
				case AwardTypeEnum.Gotcha_Mileage:
				case AwardTypeEnum.Present_point:
					return TextManager.Instance["Message.ItemEa.Point"];
				default:
					return TextManager.Instance["Message.ItemEa.Default"];
			}
		}

		/// <summary>
		/// Each shop product type is labelled as the matching award type: ruby as Money, crystal as
		/// Cash and AP as Ap. Every other product is labelled Etc.
		/// </summary>
		public static string ProductTypeToAwardTypeString(ProductType type)
		{
			switch (type)
			{
				case ProductType.SHOP_RUBY:
					return TextManager.Instance["Message.ItemType." + AwardTypeEnum.Money.ToString().ToUpperStart()];
				case ProductType.SHOP_CRYSTAL:
					return TextManager.Instance["Message.ItemType." + AwardTypeEnum.Cash.ToString().ToUpperStart()];
				case ProductType.SHOP_AP:
					return TextManager.Instance["Message.ItemType." + AwardTypeEnum.Ap.ToString().ToUpperStart()];
				default:
					return TextManager.Instance["Message.ItemType." + AwardTypeEnum.Etc.ToString().ToUpperStart()];
			}
		}

		public static string WeaponTypeToString(WeaponType type)
		{
			return TextManager.Instance["WeaponType." + type.ToString().ToUpperStart()];
		}



		public static string PriceTypeToString(ShopStorage.PriceType type)
		{
			// The PriceType name is parsed into an AwardTypeEnum, with AwardTypeEnum.None handed
			// to Parse, and then labelled like an award type.
			return AwardTypeToString(type.ToString().Parse(AwardTypeEnum.None));
		}

		public static string MatchSpriteName(AwardTypeEnum type)
		{
			return MatchSpriteName(type.ToString().ToLower());
		}

		public static string MatchSpriteName(string type)
		{
			// Matching ignores case, so "Money" and "money" give the same sprite; any other type,
			// such as "etc", gives null, and callers must handle the missing icon.
			switch (type.ToLower())
			{
				case "money":
					return "pop_icon_ruby";
				case "cash":
					return "pop_icon_crystal";
				case "ap":
					return "common_ap";
				default:
					return null;
			}
		}
	}
}
