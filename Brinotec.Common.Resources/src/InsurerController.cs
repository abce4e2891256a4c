/*
 * Reads insurers by id, or searches them by name prefix, long-name substring, or exact federal tax
 * id or control number. Search runs the match in the repository and loads the hits into a list.
 * Each hit gets a DisplayName showing which field matched. The list is returned as an IQueryable,
 * so the Queryable attribute applies OData options to it in memory.
 */
namespace Brinotec.Common.Resources
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web.Http;

    using Brinotec.Common.Models;
    using Brinotec.Infrastructure.Documentation;
    using Brinotec.Infrastructure.Repository;
    using Brinotec.Infrastructure.Util;

    /// <summary>
    /// Encapulates set of insurer validation operations on a BMW.INSURER entity
    /// </summary>
    public class InsurerController : ApiController
    {
        /// <summary>
        /// This is the only dependency; both actions query through it.
        /// </summary>
        private readonly IQueryRepository repository;

        /// <summary>
        /// Initializes a new instance of the <see cref="InsurerController" /> class.
        /// </summary>
        /// <param name="repository">The repository.</param>
        public InsurerController(IQueryRepository repository)
        {
            this.repository = repository;
        }

        #region GET methods

        /// <summary>
        /// Gets an insurer by id from the BMW.INSURER table
        /// </summary>
        /// <param name="id">The INSURER IEN</param>
        /// <returns>The requested insurer</returns>
        [ApiDoc("Gets an insurer by id from the BMW.INSURER table")]
        [ApiParameterDoc("id", "INSURER IEN")]
        public Insurer Get(string id)
        {
            // The id arrives as a string. Convert.ToInt64 throws FormatException for non-numeric
            // text and OverflowException beyond the long range, and it yields 0 for null.
            return repository.GetById<Insurer>(Convert.ToInt64(id));
        }

        /// <summary>
        /// Gets an IQueryable of insurers by control number, name, federal tax id or long name from the BMW.INSURER table
        /// </summary>
        /// <param name="search">Two of more character string</param>
        /// <returns>An IQueryable of insurers that contain the search criteria</returns>
        [Queryable]
        [HttpGet]
        [ApiDoc("Gets an IQueryable of insurers from the BMW.INSURER table")]
        [ApiParameterDoc("search", "Two of more character string")]
        public IQueryable<Insurer> Search(string search)
        {
            // The term is decoded before the "~all" check and before matching.
            search = DataEncoder.DecodeParameter(search);

            if (search == "~all")
            {
                // For "~all" the unfiltered, name-ordered query is returned directly, without
                // labels, so DisplayName is left unset on these rows.
                return repository.Query<Insurer>().OrderBy(x => x.Name).AsQueryable();
            }

            var result = new List<Insurer>();

            // The term is upper-cased but not trimmed. ToList executes the query here, so the
            // labelling below works on loaded objects.
            result = (search == "~all") ? repository.Query<Insurer>().ToList() : repository.Query<Insurer>().Where(a => a.Name.StartsWith(search.ToUpper()) || a.LongName.Contains(search.ToUpper()) || a.FederalTaxId.Equals(search.ToUpper()) || a.ControlNumber.Equals(search.ToUpper())).ToList();

           if (result != null || result.Count() >= 0)
           {
               foreach (var item in result)
               {
                   // Labels are chosen in this order: name prefix, control number prefix, tax id
                   // prefix, otherwise the plain name. For example, term "12" with control number
                   // "1234" gives "1234  ACME INS". A match found only on the long name falls
                   // through to the plain name.
                   if (item.Name.StartsWith(search.ToUpper()))
                   {
                       item.DisplayName = item.Name;
                   }
                   else if (!string.IsNullOrEmpty(item.ControlNumber) && item.ControlNumber.StartsWith(search.ToUpper()))
                   {
                       item.DisplayName = item.ControlNumber + "  " + item.Name;
                   }
                   else if (!string.IsNullOrEmpty(item.FederalTaxId) && item.FederalTaxId.StartsWith(search.ToUpper()))
                   {
                       item.DisplayName = item.FederalTaxId + "  " + item.Name;
                   }
                   else
                   {
                       item.DisplayName = item.Name;
                   }
               }
           }

           // The result is returned as an in-memory queryable, so the attribute's options operate
           // on the loaded list.
           return result.AsQueryable();
        }
        #endregion
    }
}
