/*
 * Moves a shadow object to sit past the last visible cell of a list: below it for vertical lists,
 * to its right otherwise. Awake records the shadow's starting coordinate as the origin and
 * subscribes to the list's size-change event; OnDestroy tests the arrangement the same way, so the
 * handler it removes is the one that was added.
 */
namespace Telreto.FxR
{
    using Telreto.FxR.GUI;
    using UnityEngine;

    public class Shadower : MonoBehaviour
    {
        [SerializeField]
        private ListControllerBase list;
        [SerializeField]
        private GameObject shadow;

        private float savedY;
        private float savedX;

        public void Awake()
        {
            if (list != null)
            {
                if (list.Arrange == UIGrid.Arrangement.Vertical)
                {
                    list.MaxSizeChanged += SetBottomShadow;
                    savedY = shadow.transform.localPosition.y;
                }
                else
                {
                    list.MaxSizeChanged += SetRightShadow;
                    savedX = shadow.transform.localPosition.x;
                }
            }
        }

        public void OnDestroy()
        {
            if (list != null)
            {
                if (list.Arrange == UIGrid.Arrangement.Vertical)
                {
                    list.MaxSizeChanged -= SetBottomShadow;
                }
                else
                {
                    list.MaxSizeChanged -= SetRightShadow;
                }
            }
        }

        /// <summary>
        /// Visible cells are capped at MAX_COUNT, and the shadow moves down one cellSize for each
        /// cell after the first. Example: with MAX_SIZE 4 under the cap and cellSize 100, idx is 3
        /// and y becomes savedY - 300.
        /// </summary>
        private void SetBottomShadow()
        {
            var idx = list.MAX_SIZE > ListControllerBase.MAX_COUNT ? ListControllerBase.MAX_COUNT : list.MAX_SIZE;
            idx -= 1;
            shadow.transform.localPosition = new Vector3(0, savedY - (list.cellSize * idx), 0);
        }

        /// <summary>
        /// Mirrors SetBottomShadow along x, moving right from savedX; y and z are reset to 0.
        /// </summary>
        private void SetRightShadow()
        {
            var idx = list.MAX_SIZE > ListControllerBase.MAX_COUNT ? ListControllerBase.MAX_COUNT : list.MAX_SIZE;
            idx -= 1;
            shadow.transform.localPosition = new Vector3(savedX + (list.cellSize * idx), 0, 0);
        }
    }
}
