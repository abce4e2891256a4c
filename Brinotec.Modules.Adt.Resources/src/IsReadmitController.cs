/*
 * Runs the named query "GetIsReAdmitCheck" on the unit of work's session and returns its single
 * result as an untyped object.
 */
using System.Web.Http;
using Brinotec.Infrastructure.Core;

namespace Brinotec.Modules.Adt.Resources
{
    public class IsReadmitController : ApiController
    {
        private readonly RequestContext context;
        private readonly IUnitOfWork unitOfWork;

        public IsReadmitController(RequestContext context, IUnitOfWork unitOfWork)
        {
            this.context = context;
            this.unitOfWork = unitOfWork;
        }

        public object Get(string id)
        {
            var query = unitOfWork.Session.GetNamedQuery("GetIsReAdmitCheck");
            // The parameters are positional: 0 is the request's facility and 1 is the ID from the
            // route, both bound as strings.
            query.SetParameter<string>(0, context.Facility);
            query.SetParameter<string>(1, id);
            return query.UniqueResult();
        }
    }
}
