/*
 * Contract for writing, appending to or deleting a word-processing field addressed by file, field
 * and record number.
 */
namespace Brinotec.Common.Services
{
    public interface ISetWordProcessingFieldService
    {
        string SetWordProcessingField(double fileNumber, double fieldNumber, long patientIen, string notes, bool append, bool delete = false);
        string DeleteWordProcessingField(double fileNumber, double fieldNumber, long id);
    }
}
