/*
 * Named string constants for menu types, where each constant's value equals its own name.
 */
namespace MTD.Views
{
    public class MenuType
    {
        public const string None = "None";

        public const string HUD = "HUD";

        public const string HUDMaster = "HUDMaster";

        public const string Menu = "Menu";

        public const string Edit = "Edit";

        public const string TowerSetup = "TowerSetup";
    }
}
