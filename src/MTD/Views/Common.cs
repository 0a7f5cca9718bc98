using System;
using UnityEngine;
using UnityEngine.UI;

namespace MTD.Views
{
    /// <summary>
    /// Outside links of the game and a sprite helper.
    /// </summary>
    public static class Common
    {
        public const string StoreUrl = "http://www.studio.example/game/mtd/store.html";
        public const string SupportMail = "support@studio.example";

        public static void GoToStorePage()
        {
            Application.OpenURL(StoreUrl);
        }

        /// <summary>
        /// A mailto link to support whose body names the version and the device, so a reply can
        /// find the player's save.
        /// </summary>
        public static string GetMailMessage()
        {
            string body = "Version: " + MTDApplicationDetails.CurrentDetails.Version + "\nDevice: " + SystemInfo.deviceUniqueIdentifier + "\n";
            return "mailto:" + SupportMail + "?subject=" + Uri.EscapeDataString("MTD Feedback") + "&body=" + Uri.EscapeDataString(body);
        }

        /// <summary>
        /// Tower sprites differ in size, so the image takes the size of the sprite it now shows.
        /// </summary>
        public static void AdjustSpriteImage(Image image)
        {
            image.SetNativeSize();
        }
    }
}
