namespace MTD.Views
{
    /// <summary>
    /// Names of the map objects that characters walk to (MapView.WaypointDict keys).
    /// </summary>
    public class MapTargetType
    {
        public const string HeroSpot = "HeroSpot";
        public const string NpcEntrance = "NpcEntrance";
        public const string NpcTriggerSpot = "NpcTriggerSpot";
        public const string NpcSpot = "NpcSpot";
        public const string Waypoint_1 = "Waypoint_1";
        public const string Waypoint_2 = "Waypoint_2";
        public const string Waypoint_3 = "Waypoint_3";
    }
}
