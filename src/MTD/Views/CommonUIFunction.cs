using UnityEngine;

namespace MTD.Views
{
    /// <summary>
    /// Colours shared by the views: one per currency and per tower rarity.
    /// </summary>
    public static class CommonUIFunction
    {
        public static Color GetCurrencyColor(string currencyType)
        {
            switch (currencyType)
            {
                case "Coin":
                case "MasterCoin":
                    return new Color32(255, 214, 60, 255);
                case "Gem":
                    return new Color32(90, 230, 120, 255);
                case "Orb":
                    return new Color32(110, 200, 255, 255);
                case "PowerStone":
                    return new Color32(255, 120, 70, 255);
                case "EvoGem":
                    return new Color32(230, 130, 255, 255);
                default:
                    return Color.white;
            }
        }

        public static Color GetRarityColor(string rarity)
        {
            switch (rarity)
            {
                case "Rare":
                    return new Color32(70, 150, 255, 255);
                case "Epic":
                    return new Color32(255, 138, 255, 255);
                case "Legendary":
                    return new Color32(250, 240, 74, 255);
                case "Ultra":
                    return new Color32(255, 80, 80, 255);
                default:
                    return new Color32(200, 200, 200, 255);
            }
        }

        /// <summary>
        /// Text on a rarity background: dark on the light Legendary and Common frames, white
        /// elsewhere.
        /// </summary>
        public static Color GetRarityForegroundColor(string rarity)
        {
            return rarity == "Legendary" || rarity == "Common" ? new Color32(60, 40, 20, 255) : Color.white;
        }

        /// <summary>
        /// The level badge is the rarity colour at half brightness.
        /// </summary>
        public static Color GetRarityLevelBackgroundColor(string rarity)
        {
            Color color = GetRarityColor(rarity);
            return new Color(color.r * 0.5f, color.g * 0.5f, color.b * 0.5f, 1f);
        }

        /// <summary>
        /// Rich-text form "RRGGBB".
        /// </summary>
        public static string ColorToHex(Color color)
        {
            return ((int)(color.r * 255f)).ToString("X2") + ((int)(color.g * 255f)).ToString("X2") + ((int)(color.b * 255f)).ToString("X2");
        }

        /// <summary>
        /// Rank of a rarity, lowest first; unknown rarities come last.
        /// </summary>
        public static int SortByRarity(string rarity)
        {
            switch (rarity)
            {
                case "Common": return 0;
                case "Rare": return 1;
                case "Epic": return 2;
                case "Legendary": return 3;
                case "Ultra": return 4;
                default: return 5;
            }
        }
    }
}
