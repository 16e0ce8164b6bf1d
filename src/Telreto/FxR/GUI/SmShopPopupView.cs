/*
 * Sets up the summon-stone shop popup. Three tab labels and the title get their text from
 * TextManager, and the slot container is exposed to the code that fills it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Telreto.FxR.Common;
using Telreto.FxR.Api;

namespace Telreto.FxR.GUI
{
	public class SmShopPopupView :  PopupView
	{
		//Inspector
		[Serializable]
		class StableLabels
		{
			[SerializeField] List<UILabel2> TapLabel;

			/// <summary>
			/// TapLabel needs at least three entries, filled in the order gold, silver, ruby.
			/// </summary>
			public void SetStableLabels()
			{
				TapLabel[0].text = TextManager.Instance["Gotcha.StableLabels.Gotcha.SummonStone_Gold"];
				TapLabel[1].text = TextManager.Instance["Gotcha.StableLabels.Gotcha.SummonStone_Silver"];
				TapLabel[2].text = TextManager.Instance["Gotcha.StableLabels.Gotcha.SummonStone_Ruby"];
			}
		}
		[SerializeField] StableLabels stableLabels;

		[SerializeField] public List<GameObject> TapCover;

		[SerializeField] GameObject slots;

		public GameObject Slots
		{
			get
			{
				// Returns a real null when the container is missing or destroyed.
				if (slots != null)
				{
					return slots;
				}
				else
				{
					return null;
				}
			}
		}

		public override void Init()
		{
			base.Init();
			stableLabels.SetStableLabels();
			titleLabel.text = TextManager.Instance["Gotcha.StableLabels.Gotcha.Ticket"];
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}

	}
}
