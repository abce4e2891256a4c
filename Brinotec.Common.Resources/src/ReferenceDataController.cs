/*
 * Resolves a reference-data type from its registered name, loads its rows either in full or
 * filtered by a search term, and maps them onto the common ReferenceData shape.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using AutoMapper;
using Brinotec.Common.Models;
using Brinotec.Infrastructure;
using Brinotec.Infrastructure.Documentation;
using Brinotec.Infrastructure.Repository;

namespace Brinotec.Common.Resources
{
    public class ReferenceDataController : ApiController
    {
        private readonly IReferenceDataRoutingService referenceDataRouting;
        private readonly IReferenceDataRepository repository;

        public ReferenceDataController(IReferenceDataRepository repository, IReferenceDataRoutingService referenceDataRouting)
        {
            this.repository = repository;
            this.referenceDataRouting = referenceDataRouting;
        }

        [ApiDoc("Gets reference data based on type and allows for a search parameter"), Route("ReferenceData/{dataType}/{search}")]
        public ReferenceData[] Get(string dataType, string search)
        {
            var referenceData = new List<ReferenceData>();
            var referenceDataType = referenceDataRouting.ReferenceDataType(dataType);

            // An unregistered dataType is not an error; the caller gets an empty array.
            if (referenceDataType != null)
            {
                // "~all" selects the unfiltered list overload, and any other text is handed to the
                // repository's search overload.
                IList referenceDataList = search == "~all"
                    ? repository.List(referenceDataType)
                    : repository.List(search, referenceDataType);

                // The rows are mapped into the existing list through the
                // IReference-to-ReferenceData map that ModuleConfiguration sets up.
                Mapper.Map(referenceDataList, referenceData);
            }

            return referenceData.ToArray();
        }
    }
}
