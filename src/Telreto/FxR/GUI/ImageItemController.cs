/*
 * Shows one image cell. It scales a texture to the list's cell width while keeping its aspect
 * ratio, fits the collider to it, and aligns its top edge with the top of the square cell.
 * Pressing the item stops the image list's auto-scroll.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class ImageItemController : ControllerBase {
        [SerializeField]
        UITexture texture;

        public override void Init(EntityMetaData metaData) {
            base.Init(metaData);
        }

        protected override void OnDestroy ()
        {
            base.OnDestroy();
        }
        
        public void SetTexture(Texture tex, UIListLazy listlazy) {
            texture.mainTexture = tex;

            float width = listlazy.CellSize.x;
            // Keeps the aspect ratio: a 512×1024 texture in a 720-wide cell gets height 1024 × 720
            // / 512 = 1440.
            float height = tex.height * (listlazy.CellSize.x / tex.width);

            texture.transform.localScale = new Vector3(width, height, 0.1f);
            transform.GetComponent<BoxCollider>().size = new Vector3(width, height, 0.1f);

            if(height != width)
            {
            	// Shifts by (720 − 1440) / 2 = −360, so the image's top sits at 360, the top edge
            	// of a 720-unit square cell centred on 0.
            	texture.transform.localPosition = new Vector3(0f, (width- height) /2, 0f);
            	transform.GetComponent<BoxCollider>().center = new Vector3(0f, (width- height) /2, 0f);
            }
            else
            {
            	texture.transform.localPosition = new Vector3(0f, 0f, 0f);
            	transform.GetComponent<BoxCollider>().center = new Vector3(0f, 0f, 0f);
            }

			// Resets the parent's X to 0 and keeps its Y and Z.
			texture.transform.parent.localPosition = new Vector3(0, texture.transform.parent.localPosition.y, texture.transform.parent.localPosition.z);

        }

        public void OnItemPressed()
        {
            // Searches from the root so the list controller is found from any item; setting
            // isStopped halts the auto-flow in its Update.
            transform.root.GetComponentInChildren<ImageListController>().isStopped = true;
        }
    }
}
