/*
 * Component resource paths to the bed icon images in this module's assembly; each file must be
 * built as a resource under Resources/Images.
 */
namespace Brinotec.Modules.Adt.Constants
{
    public class IconNames
    {
        public const string ClosedBed = "/Brinotec.Modules.Adt;Component/Resources/Images/ClosedBedIcon.png";
        public const string OpenBed = "/Brinotec.Modules.Adt;Component/Resources/Images/OpenBedIcon.png";
        public const string OccupiedBed = "/Brinotec.Modules.Adt;Component/Resources/Images/OccupiedBedIcon.png";
    }
}
