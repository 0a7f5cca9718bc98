using UnityEngine;

namespace MTD.Views
{
    /// <summary>
    /// Outline colours of the button labels: green for an affordable upgrade, blue for a summon,
    /// grey for one that cannot be paid.
    /// </summary>
    public static class GameColor
    {
        public static Color GreenOutline { get { return new Color32(38, 110, 28, 255); } }
        public static Color BlueOutline { get { return new Color32(24, 78, 140, 255); } }
        public static Color GreyOutline { get { return new Color32(90, 90, 90, 255); } }
    }
}
