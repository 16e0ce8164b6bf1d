using UnityEngine;

namespace Start
{
    public static partial class Scenes
    {
        /// <summary>The run: the in-game controllers with their settings.</summary>
        static void BuildInGame()
        {
        }
    }
}
