/*
 * Translates between the shop's naming schemes: tab names ("coin", "crystal", "ruby2"),
 * product-type keys ("ap", "cash", "money") and the currency names used by slot views. The usual
 * chain is Reverse from tab to key, ProductToUse from key to the ShopStorage dictionary, and
 * InstanceMatch from key to the success popup name.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Telreto.FxR.GUI
{
    public static class ShopInfoMatch
    {
        /// <summary>
        /// Maps a tab name to a currency name, ignoring case; e.g. "Ruby2" gives "ruby". Unknown
        /// tabs come back unchanged, keeping their case.
        /// </summary>
        public static string Match(string whatTab)
        {        
            if(whatTab.ToLower() == "coin")
            {
                return "ap";
            }
            else if(whatTab.ToLower() == "crystal")
            {
                return "crystal";
            }
            else if(whatTab.ToLower() == "ruby2")
            {
                return "ruby";
            }
            else if(whatTab.ToLower() == "real_money")
            {
                return "real_money";
            }
            else
            {
                return whatTab;
            }
        }

        /// <summary>
        /// Maps a tab name to a product-type key. Unlike Match, unknown input comes back
        /// lowercased, so "Package" gives "package".
        /// </summary>
        public static string Reverse(string t)
        {
            t = t.ToLower();

            if(t == "coin")
            {
                return "ap";
            }
            else if(t == "crystal")
            {
                return "cash";
            }
            else if(t == "ruby2")
            {
                return "money";
            }
            else
            {
                return t;
            }
        }

        /// <summary>
        /// Returns null for any other key and when ShopStorage is not loaded, so callers that index
        /// the result straight away need a known key.
        /// </summary>
        public static Dictionary<string, ShopStorage.ProductInfo> ProductToUse (string whatTab)
        {
            if(ModelManager.Instance.ShopStorage != null)
            {
                if(whatTab.ToLower() == "ap")
                {
                    return ModelManager.Instance.ShopStorage.ApProducts;
                }
                else if(whatTab.ToLower() == "cash")
                {
                    return ModelManager.Instance.ShopStorage.CashProducts;
                }
                else if(whatTab.ToLower() == "money")
                {
                    return ModelManager.Instance.ShopStorage.MoneyProducts;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Cash is shown as crystal and Money as ruby; every other price type, including RealMoney,
        /// gives "real_money".
        /// </summary>
        public static string Match(ShopStorage.PriceType what)
        {
            if(what == ShopStorage.PriceType.Cash)
            {
                return "crystal";
            }
            else if(what == ShopStorage.PriceType.Money)
            {
                return "ruby";
            }
            else
            {
                return "real_money";
            }
        }

        /// <summary>
        /// Matches case-sensitively, unlike the other methods; ShopSlotController appends the
        /// result to "Shop." to form a text key.
        /// </summary>
        public static string InstanceMatch(string s)
        {
            if(s == "ap")
            {
                return "ApPurchaseSucceedPopup";
            }
            else if(s == "cash")
            {
                return "CristalPurchaseSucceedPopup";
            }
            else if(s == "money")
            {
                return "RubyPurchaseSucceedPopup";
            }
            else
            {
                return s;
            }
        }
        
    }
}
