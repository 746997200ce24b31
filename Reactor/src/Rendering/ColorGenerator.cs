/*
 * Caches one Color per requested float, with all four channels set to that value; each distinct
 * value stays in the static dictionary from then on.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace Reactor.Rendering
{
    public static class ColorGenerator
    {
        private static Dictionary<float, Color> colorPallet = new Dictionary<float,Color>();

        public static void Load()
        {

        }
        public static Color GetFadedWhite(float value)
        {
            if (!colorPallet.ContainsKey(value))
            {
                colorPallet.Add(value, new Color(value, value, value, value));
            }

            return colorPallet[value];

        }
    }
}
