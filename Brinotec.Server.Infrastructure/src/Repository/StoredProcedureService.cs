using System.Linq;
using Brinotec.Infrastructure.Core;
using NHibernate;

namespace Brinotec.Infrastructure.Repository
{
    /// <summary>
    /// Calls a database routine on the session of the unit of work, with its arguments bound as
    /// positional parameters.
    /// </summary>
    public class StoredProcedureService : IStoredProcedureService
    {
        private readonly IUnitOfWork unitOfWork;

        public StoredProcedureService(IUnitOfWork unitOfWork)
        {
            this.unitOfWork = unitOfWork;
        }

        public void Execute(string procedureName, params object[] param)
        {
            var query = unitOfWork.Session.CreateSQLQuery(
                "select " + procedureName + "(" + string.Join(",", param.Select(p => "?")) + ")");
            for (var i = 0; i < param.Length; i++)
            {
                query.SetParameter(i, param[i], param[i] == null ? NHibernateUtil.String : NHibernateUtil.GuessType(param[i].GetType()));
            }

            query.UniqueResult();
        }
    }
}
