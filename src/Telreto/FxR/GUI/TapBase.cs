/*
 * Switches a row of tabs between a selected look and an unselected look. Init records the first
 * entry of each list as the selected look and the second as the unselected look. TapChange then
 * puts every tab in the unselected look before giving the selected look to one index. Init must
 * run before TapChange, because until then the stored looks are zero vectors and null names.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class TapBase : MonoBehaviour
	{
		[SerializeField]
		private List<Color> TextColor;
		[SerializeField]
		private List<Color> TextEffectColor;
		[SerializeField]
		private List<GameObject> TapLabel; // 탭에 있는 Label들
		[SerializeField]
		private List<GameObject> TapBg; // 배경들

		[SerializeField]
		private List<GameObject> TapIcon1;
		[SerializeField]
		private List<GameObject> TapIcon2;

		/// <summary>
		/// These lists are filled in the same order as TapLabel and TapBg, so one index means the
		/// same tab in every list.
		/// </summary>
		List<UILabel2> Object_Label = new List<UILabel2>();
		List<UISlicedSprite> Object_SlicedSprite = new List<UISlicedSprite>();

		Vector3 BgPos_Select = new Vector3(),
			BgPos_nonSelect = new Vector3(),
			BgScale_Select = new Vector3(),
			BgScale_nonSelect = new Vector3(),

			LabelPos_Select = new Vector3(),
			LabelPos_nonSelect = new Vector3(),
			LabelScale_Select = new Vector3(),
			LabelScale_nonSelect = new Vector3();

		string BgSpriteName_Select;
		string BgSpriteName_nonSelect;
		int BgDepth_Select;
		int BgDepth_nonSelect;

		Vector3 Icon1Pos_Select = new Vector3();
		Vector3 Icon1Pos_nonSelect = new Vector3();
		Vector3 Icon2Pos_Select = new Vector3();
		Vector3 Icon2Pos_nonSelect = new Vector3();

		bool initCheck = false;

		public virtual void Init()
		{
			// Init runs only once, so the looks are taken from the authored state before any
			// TapChange moves entries 0 and 1.
			if (initCheck == true)
				return;

			if (TapLabel != null)
			{
				foreach (GameObject obj in TapLabel)
				{
					UILabel2 label = obj.GetComponent<UILabel2>();
					Object_Label.Add(label);
				}
			}

			if (TapBg != null)
			{
				foreach (GameObject obj in TapBg)
				{
					UISlicedSprite sliced = obj.GetComponent<UISlicedSprite>();
					Object_SlicedSprite.Add(sliced);
				}
			}

			// At least two backgrounds and two labels are needed; entries after the second only
			// receive looks and never supply them.
			BgPos_Select = TapBg[0].transform.localPosition;
			BgPos_nonSelect = TapBg[1].transform.localPosition;
			BgScale_Select = TapBg[0].transform.localScale;
			BgScale_nonSelect = TapBg[1].transform.localScale;

			LabelPos_Select = TapLabel[0].transform.localPosition;
			LabelPos_nonSelect = TapLabel[1].transform.localPosition;
			LabelScale_Select = TapLabel[0].transform.localScale;
			LabelScale_nonSelect = TapLabel[1].transform.localScale;

			BgSpriteName_Select = Object_SlicedSprite[0].spriteName;
			BgSpriteName_nonSelect = Object_SlicedSprite[1].spriteName;
			BgDepth_Select = Object_SlicedSprite[0].depth;
			BgDepth_nonSelect = Object_SlicedSprite[1].depth;

			// The icon lists are optional, but one that is not empty needs at least two entries.
			if (TapIcon1 != null && TapIcon1.Count > 0)
			{
				Icon1Pos_Select = TapIcon1[0].transform.localPosition;
				Icon1Pos_nonSelect = TapIcon1[1].transform.localPosition;
			}

			if (TapIcon2 != null && TapIcon2.Count > 0)
			{
				Icon2Pos_Select = TapIcon2[0].transform.localPosition;
				Icon2Pos_nonSelect = TapIcon2[1].transform.localPosition;
			}

			initCheck = true;
		}

		/// <summary>
		/// _idx must be valid in every list used here. For three tabs and _idx 2, tabs 0 and 1 get
		/// the unselected position, scale, colors, sprite and depth, and tab 2 gets the selected
		/// ones.
		/// </summary>
		public void TapChange(int _idx)
		{
			// 배경 처리		
			foreach (GameObject obj in TapBg)
			{
				obj.transform.localPosition = BgPos_nonSelect;
				obj.transform.localScale = BgScale_nonSelect;
			}
			TapBg[_idx].transform.localPosition = BgPos_Select;
			TapBg[_idx].transform.localScale = BgScale_Select;

			// 라벨 텍스트 처리
			foreach (UILabel2 label in Object_Label)
			{
				// Colors come from fixed slots: slot 0 for the selected tab and slot 1 for every
				// other tab.
				label.effectColor = TextEffectColor[1];
				label.color = TextColor[1];
			}
			Object_Label[_idx].effectColor = TextEffectColor[0];
			Object_Label[_idx].color = TextColor[0];

			// 라벨 처리
			foreach (GameObject label in TapLabel)
			{
				label.transform.localPosition = LabelPos_nonSelect;
				label.transform.localScale = LabelScale_nonSelect;
			}
			TapLabel[_idx].transform.localPosition = LabelPos_Select;
			TapLabel[_idx].transform.localScale = LabelScale_Select;

			// 배경 스프라이트 처리
			foreach (UISlicedSprite sliced in Object_SlicedSprite)
			{
				// Depth is swapped as well, so the selected background draws at the depth recorded
				// from the first background.
				sliced.spriteName = BgSpriteName_nonSelect;
				sliced.depth = BgDepth_nonSelect;
			}
			Object_SlicedSprite[_idx].spriteName = BgSpriteName_Select;
			Object_SlicedSprite[_idx].depth = BgDepth_Select;

			// 탭 아이콘 처리 - Color 는 프리팹으로 설정
			if (TapIcon1 != null && TapIcon1.Count > 0)
			{
				foreach (GameObject obj in TapIcon1)
				{
					obj.transform.localPosition = Icon1Pos_nonSelect;
				}
				TapIcon1[_idx].transform.localPosition = Icon1Pos_Select;
			}

			if (TapIcon2 != null && TapIcon2.Count > 0)
			{
				foreach (GameObject obj in TapIcon2)
				{
					obj.transform.localPosition = Icon2Pos_nonSelect;
				}
				TapIcon2[_idx].transform.localPosition = Icon2Pos_Select;
			}
		}

	}
}
