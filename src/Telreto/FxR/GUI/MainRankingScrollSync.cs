using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class MainRankingScrollSync : MonoBehaviour
	{
		public Transform SyncSrc;
		public Transform ScrollBarBg;

		void Start ()
		{
		}
		void Update ()
		{
		}

		/// <summary>
		/// Makes the scrollbar background as wide as the panel and puts this object at the panel's
		/// left edge.
		/// </summary>
		void Sync()
		{
			float panelSize = SyncSrc.localScale.x;
			Vector3 size = ScrollBarBg.localScale;
			size.x = panelSize;	//BG의 크기를 패널에 맞추고

			ScrollBarBg.localScale = size;
			
			Vector3 pos = SyncSrc.localPosition;
			pos.x-= (panelSize/2); //ScrollBarBg 기준 위치를 판넬의 크기에 맞추고
			pos.z=-2.0f; //bg에 스크롤은 앞에 보이게
			transform.localPosition = pos;
		}
	}
}
