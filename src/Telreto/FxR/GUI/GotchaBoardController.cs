/*
 * Lays out a gotcha board's platforms and drives their highlight effects, while BoardSelector
 * collects several boards for lookup by class name or sorted index. MakePlatforms instantiates one
 * platform prefab per itemVectors entry on its first call, and on every call applies the board
 * class and the GotchaStorage models to the child platforms. SetBling switches the board sprite
 * and all platforms together. StartBlingAnimation runs a coroutine that moves a single highlight
 * around the platforms until it lands on a target index.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Telreto.FxR.GUI
{
	public class GotchaBoardController : ControllerBase 
	{
		[SerializeField]	private	string			boardclass;
		[SerializeField]	private	Transform		platformPrefab;
		[SerializeField]	private	List<Vector3>	itemVectors;

				/// <summary>
				/// Captured at Init, so SetBling always appends "_B" to the base name and the
				/// suffix never stacks.
				/// </summary>
				private		string						currentSpriteName = string.Empty;
		[SerializeField]	private	List<GotchaPlatform>	gotchaPlatformList = new List<GotchaPlatform>();
				private		bool						didAlreadyMakePlatforms;
		[SerializeField]	private	UISprite				spriteToUse;

				private		int						currentAnimationIndex;

		public string BoardClass
		{
			get
			{
				return boardclass;
			}
		}

		public int BoardIndex
		{
			get
			{
				return GotchaController.GetSpecial(boardclass);
			}
		}

		public List<Vector3> ItemVectors
		{
			get
			{
				return this.itemVectors;
			}
		}

		public override void Init (EntityMetaData metaData)
		{
			base.Init (metaData);

			currentSpriteName = spriteToUse.spriteName;
		}

		protected override void OnDestroy()
		{
		}

		public void MakePlatforms()
		{
			// The flag stops repeated calls from adding a second set of platforms; the base and
			// models are still reapplied every time.
			if(!didAlreadyMakePlatforms)
			{
				for(int i = 0; i < itemVectors.Count; i++)
				{
					Transform temp = Instantiate(platformPrefab) as Transform;
					// Setting parent keeps the world transform, so local scale and position are
					// reset afterwards to place the platform at its itemVectors offset.
					temp.parent = transform;
					temp.transform.localScale = new Vector3(1f, 1f, 1f);
					temp.transform.localPosition = itemVectors[i];

					gotchaPlatformList.Add(temp.GetComponentInChildren<GotchaPlatform>());
				}

				didAlreadyMakePlatforms = true;
			}

			SetBase(boardclass);
			SetGotchaModel(boardclass);
		}

		public void MatchGotchaItems(List<GotchaModel> t)
		{
			// Entry i goes to platform i, so t must not hold more entries than gotchaPlatformList.
			for(int i = 0; i < t.Count; i++)
			{
				gotchaPlatformList[i].SetRank(t[i].GetRank());
				gotchaPlatformList[i].SetPreview(t[i].GotchaType, t[i]);
			}
		}

		public void SetBase(string boardclass)
		{
			GotchaPlatform[] gotchaPlatforms = GetComponentsInChildren<GotchaPlatform>();

			// Platforms come from GetComponentsInChildren, so at least itemVectors.Count of them
			// must already exist, as after MakePlatforms has instantiated them.
			for(int i = 0; i < itemVectors.Count; i++)
			{
				gotchaPlatforms[i].SetBase(boardclass);
			}
		}

		public void SetGotchaModel(string boardclass)
		{
			GotchaPlatform[] gotchaPlatforms = GetComponentsInChildren<GotchaPlatform>();
			List<GotchaModel> gotchaModel = null;

			if(ModelManager.Instance.GotchaStorage != null)
			{	
				gotchaModel = ModelManager.Instance.GotchaStorage[boardclass];
			}

			// No models are assigned when storage is missing or holds no entry for boardclass.
			for(int i = 0; gotchaModel != null && i < gotchaModel.Count; i++)
			{
				gotchaPlatforms[i].SetGotchaModel = gotchaModel[i];
			}
		}

		public void SetGotchaModel(GotchaModel gotcha, int target)
		{
			GotchaPlatform[] gotchaPlatforms = GetComponentsInChildren<GotchaPlatform>();
			gotchaPlatforms[target].SetGotchaModel = gotcha;
		}

		public void SetBling(bool enable)
		{
			if(enable)
			{
				spriteToUse.spriteName = currentSpriteName + "_B";
			}

			else
			{
				spriteToUse.spriteName = currentSpriteName;
			}

			foreach(GotchaPlatform tmp in gotchaPlatformList)
			{
				tmp.SetBling(enable);
			}
		}

		public void StartBlingAnimation(int target, int times)
		{
			StartCoroutine(DoBlingAnimationCoroutine(target, times));
		}

		IEnumerator DoBlingAnimationCoroutine(int target, float times)
		{
			int shown = 0;
			// The highlight starts two steps ahead of target and wraps back by four if that
			// overshoots: with 8 platforms and target 6, the start is 4.
			currentAnimationIndex = target + 2;

			if(currentAnimationIndex > gotchaPlatformList.Count - 1)
			{
				currentAnimationIndex -= 4;
			}

			while(true)
			{
				foreach(GotchaPlatform tmp in gotchaPlatformList)
				{
					tmp.SetBling(false);
				}

				gotchaPlatformList[currentAnimationIndex].SetBling(true);

				// The loop stops only after more than times steps and with the highlight on
				// target. With 8 platforms, target 1 and times 10, it starts at 3 and stops at
				// shown 14, giving about 1.4 s of steps before the 1 s hold.
				if(shown > times && target == currentAnimationIndex)
				{
					break;
				}

				++currentAnimationIndex;

				if(currentAnimationIndex > gotchaPlatformList.Count - 1)
				{
					currentAnimationIndex = 0;
				}

				yield return new WaitForSeconds(0.1f);
				++shown;
			}

			yield return new WaitForSeconds(1f);

			foreach(GotchaPlatform tmp in gotchaPlatformList)
			{
				tmp.SetBling(false);
			}
		}
	}

	public class BoardSelector
	{	
		List<GotchaBoardController>	boards;

		bool			isSorted;

		public BoardSelector()
		{
			boards = new List<GotchaBoardController>();
		}

		public void Add(GotchaBoardController t)
		{
			boards.Add(t);
		}

		public void Clear()
		{
			boards.Clear();
		}

		public int Count
		{
			get
			{
				return boards.Count;
			}
		}

		/// <summary>
		/// The lowercased BoardClass is compared with the argument unchanged, so callers must pass
		/// lowercase; null is returned when nothing matches.
		/// </summary>
		public GotchaBoardController this[string boardclass]
		{
			get
			{
				for(int i = 0; i < boards.Count; i++)
				{
					if(boards[i].BoardClass.ToLower() == boardclass)
					{
						return boards[i];
					}
				}

				return null;
			}
		}

		public GotchaBoardController this[int index]
		{
			get
			{
				// Boards are sorted with Sorters.GotchaBoardSortByIndex on the first integer
				// lookup only; later lookups reuse that order.
				if(!isSorted)
				{
					boards.Sort(
						delegate (GotchaBoardController a, GotchaBoardController b)
						{
							return Sorters.GotchaBoardSortByIndex(a, b);
						}
					);

					isSorted = true;
				}

				return boards[index];
			}
		}
	}
} // namespace
