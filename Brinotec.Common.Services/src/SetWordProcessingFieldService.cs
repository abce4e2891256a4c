/*
 * Writes to a word-processing field through the SetWordProcessingField named query, run in the
 * injected unit of work's session. Both methods bind the same six positional parameters: file
 * number, field number, record id, text, append flag and delete flag. Deletion reuses the same
 * query with empty text, append turned off and delete turned on.
 */
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;

namespace Brinotec.Common.Services
{
    public class SetWordProcessingFieldService : ISetWordProcessingFieldService
    {
        private readonly IUnitOfWork unitOfWork;
        private readonly IQueryRepository queryRepository;

        public SetWordProcessingFieldService(IUnitOfWork unitOfWork, IQueryRepository queryRepository)
        {
            this.unitOfWork = unitOfWork;
            this.queryRepository = queryRepository;
        }

        private static string SetWordProcessingFieldSQL => "SetWordProcessingField";

        public string SetWordProcessingField(double fileNumber, double fieldNumber, long id, string notes, bool append, bool delete = false)
        {
            var setWordProcessingNodeSQL = unitOfWork.Session.GetNamedQuery(SetWordProcessingFieldSQL);
            setWordProcessingNodeSQL.SetParameter(0, fileNumber);
            setWordProcessingNodeSQL.SetParameter(1, fieldNumber);
            setWordProcessingNodeSQL.SetParameter(2, id);
            setWordProcessingNodeSQL.SetParameter(3, notes);
            setWordProcessingNodeSQL.SetParameter(4, append);
            setWordProcessingNodeSQL.SetParameter(5, delete);

            // The query's single result is returned as text, and a null result makes ToString
            // throw.
            return setWordProcessingNodeSQL.UniqueResult().ToString();
        }
        public string DeleteWordProcessingField(double fileNumber, double fieldNumber, long id)
        {
            var setWordProcessingNodeSQL = unitOfWork.Session.GetNamedQuery(SetWordProcessingFieldSQL);
            setWordProcessingNodeSQL.SetParameter(0, fileNumber);
            setWordProcessingNodeSQL.SetParameter(1, fieldNumber);
            setWordProcessingNodeSQL.SetParameter(2, id);
            // Text and append are fixed, so this call matches SetWordProcessingField(file, field,
            // id, "", false, true).
            setWordProcessingNodeSQL.SetParameter(3, "");
            setWordProcessingNodeSQL.SetParameter(4, false);
            setWordProcessingNodeSQL.SetParameter(5, true);  //delete = true

            return setWordProcessingNodeSQL.UniqueResult().ToString();
        }
    }
}
