using Melsatra;
using UnityEngine;

namespace MTD
{
    /// <summary>
    /// This game's build details: the version is the application's, and cheats are off as in a
    /// release build.
    /// </summary>
    public class MTDApplicationDetails : ApplicationDetails
    {
        static readonly MTDApplicationDetails _currentDetails = new MTDApplicationDetails();

        public static MTDApplicationDetails CurrentDetails
        {
            get { return _currentDetails; }
        }

        public override string Version
        {
            get { return Application.version; }
        }

        public override bool EnableCheat
        {
            get { return false; }
        }
    }
}
