/*
 * Shows a notice image loaded by URL through a LazyTexture; a null or empty URL leaves whatever
 * texture was there before.
 */
using UnityEngine;
using ICSharpCode.SharpZipLib.Zip;

namespace Telreto.FxR.GUI
{
    public class NoticeViewItemView : ViewBase
    {        
        [SerializeField]
        private LazyTexture notice;

        #region abstract_ method

        public override void Init()
        {
            base.Init();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
           
        }
        #endregion
        public void SetItemInfo( string _url )
        {
        	if( !string.IsNullOrEmpty( _url ) )
        	{            
                notice.SetTexture(_url);
	        }
        }
        
    }
} // FxR.GUI
// End of file (NoticeViewItemView.cs)
