/*
 * Each frame places a shadow just outside the first or last edge of a lazy list's bounds, using
 * the shadow's local scale as its size. The shadow is hidden while the list is missing or has no
 * items.
 */
namespace Telreto.FxR
{
    using Telreto.FxR.GUI;
    using UnityEngine;
    
    public class Shadower2 : MonoBehaviour
    {
        [SerializeField]
        private Position position;
        [SerializeField]
        private UIListLazy list;
        [SerializeField]
        private GameObject shadow;

        public void Update()
        {
            if (list != null && list.ItemCount != 0)
            {
                // z keeps the shadow's current value; only x and y are recomputed.
                Vector3 pos = shadow.transform.localPosition;
                Vector3 shadowSize = shadow.transform.localScale;

                // Horizontal: First sits left of x 0 and End sits past the bounds' width; in both
                // cases y is half the shadow's height.
                if (list.Arrangement == UIListLazy.UIOrientation.Horizontal)
                {
                    if (position == Position.First)
                    {
                        pos.x = -(shadowSize.x / 2);
                        pos.y = (shadowSize.y / 2);
                    }
                    else
                    {
                        pos.x = list.Bounds.size.x + (shadowSize.x / 2);
                        pos.y = (shadowSize.y / 2);
                    }
                }
                else
                {
                    // Vertical: First sits above the bounds' height and End below y 0. Example: a
                    // bounds height of 300 and a shadow height of 20 give y 310 for First and -10
                    // for End.
                    if (position == Position.First)
                    {
                        pos.x = (shadowSize.x / 2);
                        pos.y = list.Bounds.size.y + (shadowSize.y / 2);
                    }
                    else
                    {
                        pos.x = (shadowSize.x / 2);
                        pos.y = -(shadowSize.y / 2);
                    }
                }

                shadow.transform.localPosition = pos;
                shadow.SetActive(true);
            }
            else
            {
                // Hidden while the list is missing or empty; shown again once items come back.
                shadow.SetActive(false);
            }
        }

        public enum Position
        {
            First,
            End,
        }
    }
}
