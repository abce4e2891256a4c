using System.Windows.Media;

namespace Brinotec.Modules.Adt.Model
{
    /// <summary>
    /// One bed/patient status of the ADT filter, with the colour it is drawn in.
    /// </summary>
    public class AdtCategory
    {
        public ADTStatus Status { get; set; }

        public Brush CategoryBrush { get; set; }
    }
}
