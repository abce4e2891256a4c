using System;
using System.Collections;
using System.Linq;
using Brinotec.Common;
using Brinotec.Infrastructure.Core;
using NHibernate.Criterion;

namespace Brinotec.Infrastructure.Repository
{
    /// <summary>
    /// Lists reference data of a type chosen at run time.
    /// </summary>
    public class ReferenceDataRepository : IReferenceDataRepository
    {
        private readonly IUnitOfWork unitOfWork;

        public ReferenceDataRepository(IUnitOfWork unitOfWork)
        {
            this.unitOfWork = unitOfWork;
        }

        public IList List(Type type)
        {
            return unitOfWork.Session.CreateCriteria(type).List();
        }

        /// <summary>
        /// Entries whose Name starts with the value, ignoring case; by Code where the type keeps
        /// no Name (IcdDiagnosis stores only its code).
        /// </summary>
        public IList List(string value, Type type)
        {
            var property = unitOfWork.Session.SessionFactory.GetClassMetadata(type).PropertyNames.Contains("Name") ? "Name" : "Code";
            return unitOfWork.Session.CreateCriteria(type)
                .Add(Restrictions.InsensitiveLike(property, value, MatchMode.Start))
                .List();
        }

        public IReferenceData Get(object key, Type type)
        {
            return (IReferenceData)unitOfWork.Session.Get(type, key);
        }
    }
}
