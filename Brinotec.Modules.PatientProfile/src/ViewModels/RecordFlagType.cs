/*
 * Two record flag categories with explicit values zero and one.
 */
namespace Brinotec.Modules.PatientProfile.ViewModels
{
    public enum RecordFlagType
    {
        CategoryOne = 0,
        CategoryTwo = 1,

    }
}
