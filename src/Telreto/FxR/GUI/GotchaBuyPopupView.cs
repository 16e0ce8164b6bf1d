/*
 * Fills a gacha purchase popup for one of four gotcha type strings. setGotchaType stores the type
 * and then runs the title, button and price setters, and each setter branches on that stored
 * string. The buttons and price rows are parallel three-slot arrays indexed 0 to 2, so every
 * serialized array needs three assigned elements. Prices come from local product data at a
 * type-dependent base index plus the slot index.
 */
using System;
using System.Collections;
using Holoville.HOTween;
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class GotchaBuyPopupView : PopupView
	{ 
		//==========================================================
		//  VARIABLES
		//==========================================================

		//-------------------------------
		//	Serializable Private Variable
		//-------------------------------
		private String GotchaType;
		[SerializeField]
		private UILabel2 titleNameLabel;

		//BUTTONS
		[SerializeField]
		private UIAtlas commonAtlas;
		[SerializeField]
		private UIAtlas mainUiAtlas;		
		/// <summary>
		/// setButtonInfo hides the _L set for the High types and the _H set for the Low types. It
		/// never reactivates either set.
		/// </summary>
		[SerializeField]
		private GameObject[] selectBtnBack_H = new GameObject[3];
		[SerializeField]
		private GameObject[] selectBtnBack_L = new GameObject[3];
		[SerializeField]
		private UISprite[] selectBtnImg = new UISprite[3];
		/// <summary>
		/// Rebuilt on every setButtonInfo call from the matching selectBtnImg entry's current local
		/// scale and the main UI atlas, replacing any earlier instance.
		/// </summary>
		private SpriteScaler[] selectBtnImgSet = new SpriteScaler[3];
		[SerializeField]
		private UISprite[] sellitemValuable = new UISprite[3];
		private SpriteScaler[] sellitemValuableSet = new SpriteScaler[3];
		//UILABEL
		[SerializeField]
		private UILabel2[] priceLabel = new UILabel2[3];
		[SerializeField]
		private UILabel2[] selectBtnLabel = new UILabel2[3];
		[SerializeField]
		private UILabel2[] SaleInfoLabel = new UILabel2[3];

		//==========================================================
		//  GENERAL
		//==========================================================

		public GotchaBuyPopupView()
		{
		}

        public override void Init()
		{
			base.Init();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}

        /// <summary>
        /// The three setters all read GotchaType, so this must run before any of them. While the
        /// field is still null, their Equals calls throw.
        /// </summary>
        public void setGotchaType(String gotchaType)
		{
			this.GotchaType = gotchaType;
			setTitleLabel ();
			setButtonInfo ();
			setPriceInfo ();
		}

		public void setTitleLabel()
		{
			if (this.GotchaType.Equals ("HighGotcha_C")) {
				titleNameLabel.text = TextManager.Instance ["Gotcha.StableLabels.Gotcha.SpecialGotchaCharacter"];					
			} else if (this.GotchaType.Equals ("HighGotcha_W")) {
				titleNameLabel.text = TextManager.Instance ["Gotcha.StableLabels.Gotcha.SpecialGotchaWeapon"];					
			} else if (this.GotchaType.Equals ("LowGotcha_C")) {
				titleNameLabel.text = TextManager.Instance ["Gotcha.StableLabels.Gotcha.RubylGotchaCharacter"];					
			} else if (this.GotchaType.Equals ("LowGotcha_W")) {
				titleNameLabel.text = TextManager.Instance ["Gotcha.StableLabels.Gotcha.RubyGotchaWeapon"];
			}
		}

		public void setButtonInfo()
		{
			// Stays null when the type matches none of the four strings. In that case no
			// background is hidden and SetSprite receives null.
			String BtnImgSprite = null;
			if (this.GotchaType.Equals ("HighGotcha_C")) {
				BtnImgSprite = "shop_btn_special_charactor_img2";
				for (int i = 0; i < 3; i++) { 
					selectBtnBack_L [i].SetActive (false);
				}
			} else if (this.GotchaType.Equals ("HighGotcha_W")) {
				BtnImgSprite = "shop_btn_special_weapon_img2";
				for (int i = 0; i < 3; i++) { 
					selectBtnBack_L [i].SetActive (false);
				}
			} else if (this.GotchaType.Equals ("LowGotcha_C")) {
				BtnImgSprite = "shop_btn_normal_charactor_img2";
				for (int i = 0; i < 3; i++) { 
					selectBtnBack_H [i].SetActive (false);
				}
			} else if (this.GotchaType.Equals ("LowGotcha_W")) {
				BtnImgSprite = "shop_btn_normal_weapon_img2";
				for (int i = 0; i < 3; i++) { 
					selectBtnBack_H [i].SetActive (false);
				}
			}
			for (int i = 0; i < 3; i++) {
				selectBtnImgSet[i] = new SpriteScaler(selectBtnImg[i],selectBtnImg[i].transform.localScale.x,selectBtnImg[i].transform.localScale.y,mainUiAtlas);
				selectBtnImgSet[i].SetSprite(BtnImgSprite);
			
				// Slot i reads key Summon(i+1), so slots 0, 1 and 2 show Summon1, Summon2 and
				// Summon3.
				selectBtnLabel[i].text = TextManager.Instance["Gotcha.StableLabels.Gotcha.Summon" + (i + 1)];
				
				// Slots 1 and 2 get Sale1 and Sale2. Slot 0 gets no sale text and keeps whatever
				// its label already holds.
				if (i == 1) {
					SaleInfoLabel [i].text = TextManager.Instance ["Gotcha.StableLabels.Gotcha.Sale1"]; 	
				} else if (i == 2) {
					SaleInfoLabel [i].text = TextManager.Instance ["Gotcha.StableLabels.Gotcha.Sale2"]; 	
				}
			}
		}
				
		public void setPriceInfo()
		{
			// Base product index. An unmatched type keeps 96, which is the same base as
			// LowGotcha_C.
			int i = 96;
			for (int j = 0; j < 3; j++) {
				sellitemValuableSet[j] = new SpriteScaler(sellitemValuable[j],sellitemValuable[j].transform.localScale.x,sellitemValuable[j].transform.localScale.y,commonAtlas);
				if(this.GotchaType.Equals ("LowGotcha_C")){
					i = 96;
				} else if (this.GotchaType.Equals ("LowGotcha_W")){
					i = 99;
				} else if (this.GotchaType.Equals ("HighGotcha_C")){
					i = 102;
				} else if (this.GotchaType.Equals ("HighGotcha_W")){
					i = 105; 
				}

				// Slot j reads product base + j. For example, HighGotcha_C has base 102, so it
				// reads products 102, 103 and 104.
				Hashtable itemInfo = ModelManager.Instance.LocalDataStorage.GetPruductItem(i + j);
                // price_type is parsed as an int: 0 picks the common_ruby sprite and any other
                // value picks common_crystal. A missing key or a non-numeric value throws.
                sellitemValuableSet[j].SetSprite("common_" + (int.Parse(itemInfo["price_type"].ToString()) == 0 ? "ruby" : "crystal"));
                priceLabel[j].text = itemInfo["price"].ToString();
			}
		}
	}
}
