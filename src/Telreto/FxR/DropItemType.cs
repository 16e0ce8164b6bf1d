using UnityEngine;

namespace Telreto.FxR{
    /// <summary>
    /// Enum for displaying drop items
    /// </summary>
    public enum DropItemType{
        /// <summary>
        /// FRONTWARD is 0, the default for an unassigned field of this type.
        /// </summary>
        FRONTWARD, // display on top of box
        BACKWARD, // display from top of box, where the top could be visible by transparent. this case surprises user. USE CAREFULLY!
        BOX // display inside box
    }
}
