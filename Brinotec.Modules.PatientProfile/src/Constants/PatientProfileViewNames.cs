/*
 * View name strings for the legal document views; each value equals its constant's name.
 */
namespace Brinotec.Modules.PatientProfile.Constants
{
    public static class PatientProfileViewNames
    {
        public const string AddLegalDocumentView = "AddLegalDocumentView";
        public const string LegalDocumentsView = "LegalDocumentsView";
      
     }
}
