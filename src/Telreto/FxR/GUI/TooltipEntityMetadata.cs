/*
 * Typed accessors over the string-keyed entries of a tooltip's popup metadata, using the keys that
 * TooltipController reads. The value-type getters cast directly and fail on a null or differently
 * typed entry, while the string getters use as and return null instead.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class TooltipEntityMetadata : PopupEntityMetaData
    {
        /// <summary>
        /// Each value is a quarter turn: the view rotates the arrow by 90 degrees times this
        /// number, and NONE makes TooltipController use the layout without an arrow.
        /// </summary>
        public enum ArrowDirection
        {
            BOTTOM = 0,
            RIGHT = 1,
            TOP = 2,
            LEFT = 3,
            NONE = -1,
        };

        public Vector2 Position
        {
            get { return (Vector2)this["position"]; }
            set { this["position"] = value; }
        }

        public string Direction
        {
            get { return this["direction"] as string; }
            set { this["direction"] = value; }
        }

        public Vector2 ArrowPosition
        {
            get { return (Vector2)this["arrow_position"]; }
            set { this["arrow_position"] = value; }
        }

        public string SkinName
        {
            get { return this["actor_skin"] as string; }
            set { this["actor_skin"] = value; }
        }

        public int TooltipNum
        {
            get { return (int)this["tooltip_number"]; }
            set { this["tooltip_number"] = value; }
        }

        public bool Skippable
        {
            get { return (bool)this["skippable"]; }
            set { this["skippable"] = value; }
        }

        public bool TimeSkipable
        {
            get { return (bool)this["timeSkipable"]; }
            set { this["timeSkipable"] = value; }
        }
    }
}
