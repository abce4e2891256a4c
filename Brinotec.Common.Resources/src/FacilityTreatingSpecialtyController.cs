/*
 * Serves Web API GET lookups of FacilityTreatingSpecialty records from the injected query
 * repository, returning only specialties that have an active effective-date entry dated today or
 * earlier. All four actions follow one shape. A search of "~all" returns the repository query with
 * the OData options applied directly to it. A search containing a digit matches GarralinCode
 * prefixes, and any other text matches Name or Code prefixes, with name matches listed first;
 * these two paths load their matches into a list, set DisplayName on each, then apply the OData
 * options in memory. The actions differ only in the extra filter: none, AdmittingService, or
 * AdmittingService with Specialty inside or outside a fixed set of seven codes.
 */
namespace Brinotec.Common.Resources
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http;
    using System.Web.Http;
    using System.Text.RegularExpressions;
    using Brinotec.Infrastructure.Repository;
    using Brinotec.Common.Models;
    using System.Web.Http.OData.Query;

    public class FacilityTreatingSpecialtyController : System.Web.Http.ApiController
    {
        /// <summary>
        /// Regex.IsMatch is given this pattern without anchors, so any search text holding at least
        /// one digit is treated as a code search. For example, "12", "A1" and "ward 3" all take the
        /// GarralinCode branch, while "card" does not.
        /// </summary>
        public const string GarralinCodeRE = @"[0-9]{1,5}";
        /// <summary>
        /// This is the only state the controller keeps. Each action builds fresh queries from it on
        /// every call, so nothing carries over between requests.
        /// </summary>
        private readonly Brinotec.Infrastructure.Repository.IQueryRepository repository;

        public FacilityTreatingSpecialtyController(IQueryRepository repository)
        {
            this.repository = repository;
        }

        /// <summary>
        /// Returns active specialties of every kind. With "~all" the result stays a repository
        /// query, so Filter, OrderBy, Skip and Top run as part of it and DisplayName keeps its
        /// loaded value. Other searches are loaded into a list first and then filtered and paged in
        /// memory. Only those four query options are read from options; any others are not applied
        /// by this method.
        /// </summary>
        [System.Web.Http.HttpGet]
        public System.Linq.IQueryable<FacilityTreatingSpecialty> Search(System.Web.Http.OData.Query.ODataQueryOptions options, string search)
        {
            List<FacilityTreatingSpecialty> result = new List<FacilityTreatingSpecialty>();

            // A specialty counts as active when at least one EffectiveDates entry is flagged
            // Active and dated today or earlier. A specialty whose only active entries lie in the
            // future is left out.
            if (search == "~all")
            {
                var entities = repository.Query<Brinotec.Common.Models.FacilityTreatingSpecialty>()
                        .Where(x => x.EffectiveDates.Any(y => y.Active && y.EffectiveDate <= DateTime.Today))
                        .OrderBy(y => y.Name).AsQueryable();

                // Filter runs before OrderBy, Skip and Top, so paging counts only rows that passed
                // the filter, and a client OrderBy replaces the Name ordering before Skip and Top
                // pick the page. For example, a filter plus $skip=10&$top=5 returns rows 11 to 15
                // of the filtered, sorted set.
                if (options.Filter != null)
                    entities = options.Filter.ApplyTo(entities, new System.Web.Http.OData.Query.ODataQuerySettings()) as IQueryable<FacilityTreatingSpecialty>;
                if (options.OrderBy != null)
                    entities = options.OrderBy.ApplyTo(entities);
                if (options.Skip != null)
                    entities = options.Skip.ApplyTo(entities, new System.Web.Http.OData.Query.ODataQuerySettings()) as IQueryable<FacilityTreatingSpecialty>;
                if (options.Top != null)
                    entities = options.Top.ApplyTo(entities, new System.Web.Http.OData.Query.ODataQuerySettings()) as IQueryable<FacilityTreatingSpecialty>;
                return entities;
            }
            else if (Regex.IsMatch(search, GarralinCodeRE) && search != "~all")
            {

                // The search is upper-cased before the prefix test, so "12" finds GarralinCode
                // "12" and "123". Results are ordered by Name, not by code.
                result = repository.Query<Brinotec.Common.Models.FacilityTreatingSpecialty>()
                                     .Where(a => a.GarralinCode.StartsWith(search.ToUpper()) && a.EffectiveDates.Any(y => y.Active && y.EffectiveDate <= DateTime.Today))
                                     .OrderBy(a => a.Name).ToList();
                // Code results are labelled with the GarralinCode, two spaces, then the Name. For
                // example, GarralinCode "12" and Name "CARDIOLOGY" give "12  CARDIOLOGY".
                result.ForEach(x => x.DisplayName = String.Format("{0}  {1}", x.GarralinCode, x.Name));
            }

            else
            {
                // Keeps specialties whose Name or Code starts with the upper-cased search. An
                // empty search matches every active specialty, because every string starts with
                // the empty string.
                IQueryable<FacilityTreatingSpecialty> innerResult = search == "~all"
                                ? repository.Query<Brinotec.Common.Models.FacilityTreatingSpecialty>().Where(x => x.EffectiveDates.Any(y => y.Active && y.EffectiveDate <= DateTime.Today)).OrderBy(y => y.Name)
                                : repository.Query<Brinotec.Common.Models.FacilityTreatingSpecialty>().Where(x => (x.Name.StartsWith(search.ToUpper()) || x.Code.StartsWith(search.ToUpper())) && x.EffectiveDates.Any(y => y.Active && y.EffectiveDate <= DateTime.Today)).OrderBy(y => y.Name);

                // Name matches are fetched first and sorted by Name, so they head the list. With
                // search "car", CARDIOLOGY comes before a specialty found only through a Code such
                // as "CAR1".
                result = innerResult.Where(x => x.Name.ToUpper().StartsWith(search.ToUpper())).OrderBy(x => x.Name).ToList();
                // Appends the remaining rows of the same query, those not already in result, which
                // are the ones found through Code alone. Where keeps the Name ordering of
                // innerResult, so this tail is also sorted by Name.
                result.AddRange(innerResult.Where(x => !result.Contains(x)));

                // A name match is shown by its Name alone, and a Code-only match is labelled with
                // Code, two spaces, then Name. For example, search "ab" with Code "AB" and Name
                // "ZOOLOGY" gives "AB  ZOOLOGY".
                if (search == "~all") result.ForEach(x => x.DisplayName = x.Name);
                else
                    result.ForEach(x => x.DisplayName = x.Name.StartsWith(search.ToUpper()) ? x.Name : String.Format("{0}  {1}", x.Code, x.Name));

            }

            // From here the OData options act on the in-memory list, so filtering, sorting and
            // paging run over the loaded matches and see the DisplayName values set above.
            var entities2 = result.AsQueryable<FacilityTreatingSpecialty>();

            if (options.Filter != null)
                entities2 = options.Filter.ApplyTo(entities2, new System.Web.Http.OData.Query.ODataQuerySettings()) as IQueryable<FacilityTreatingSpecialty>;
            // A client OrderBy here overrides the name-first ordering built above, so the
            // Code-only matches no longer stay at the end.
            if (options.OrderBy != null)
                entities2 = options.OrderBy.ApplyTo(entities2);
            if (options.Skip != null)
                entities2 = options.Skip.ApplyTo(entities2, new System.Web.Http.OData.Query.ODataQuerySettings()) as IQueryable<FacilityTreatingSpecialty>;
            if (options.Top != null)
                entities2 = options.Top.ApplyTo(entities2, new System.Web.Http.OData.Query.ODataQuerySettings()) as IQueryable<FacilityTreatingSpecialty>;

            return entities2;
        }
        /// <summary>
        /// Uses the same three search paths as Search, but every path also requires
        /// AdmittingService to be true. A specialty without it never appears, even under "~all".
        /// </summary>
        [System.Web.Http.HttpGet]
        public System.Linq.IQueryable<FacilityTreatingSpecialty> SearchADT(System.Web.Http.OData.Query.ODataQueryOptions options, string search)
        {
            List<FacilityTreatingSpecialty> result = new List<FacilityTreatingSpecialty>();

            // In this branch DisplayName is not set, matching the "~all" path of Search.
            if (search == "~all")
            {
                var entities = repository.Query<Brinotec.Common.Models.FacilityTreatingSpecialty>()
                        .Where(x => x.EffectiveDates.Any(y => y.Active && y.EffectiveDate <= DateTime.Today) && x.AdmittingService)
                        .OrderBy(y => y.Name).AsQueryable();

                if (options.Filter != null)
                    entities = options.Filter.ApplyTo(entities, new System.Web.Http.OData.Query.ODataQuerySettings()) as IQueryable<FacilityTreatingSpecialty>;
                if (options.OrderBy != null)
                    entities = options.OrderBy.ApplyTo(entities);
                if (options.Skip != null)
                    entities = options.Skip.ApplyTo(entities, new System.Web.Http.OData.Query.ODataQuerySettings()) as IQueryable<FacilityTreatingSpecialty>;
                if (options.Top != null)
                    entities = options.Top.ApplyTo(entities, new System.Web.Http.OData.Query.ODataQuerySettings()) as IQueryable<FacilityTreatingSpecialty>;
                return entities;
            }
            else if (Regex.IsMatch(search, GarralinCodeRE) && search != "~all")
            {
                result = repository.Query<Brinotec.Common.Models.FacilityTreatingSpecialty>()
                                     .Where(a => a.GarralinCode.StartsWith(search.ToUpper()) && a.EffectiveDates.Any(y => y.Active && y.EffectiveDate <= DateTime.Today) && a.AdmittingService)
                                     .OrderBy(a => a.Name).ToList();
                result.ForEach(x => x.DisplayName = String.Format("{0}  {1}", x.GarralinCode, x.Name));
            }

            else
            {
                IQueryable<FacilityTreatingSpecialty> innerResult = search == "~all"
                                ? repository.Query<Brinotec.Common.Models.FacilityTreatingSpecialty>().Where(x => x.EffectiveDates.Any(y => y.Active && y.EffectiveDate <= DateTime.Today) && x.AdmittingService).OrderBy(y => y.Name)
                                : repository.Query<Brinotec.Common.Models.FacilityTreatingSpecialty>().Where(x => (x.Name.StartsWith(search.ToUpper()) || x.Code.StartsWith(search.ToUpper())) && x.EffectiveDates.Any(y => y.Active && y.EffectiveDate <= DateTime.Today) && x.AdmittingService).OrderBy(y => y.Name);

                // Names starting with the search come first, followed by the Code-only matches,
                // all within admitting services.
                result = innerResult.Where(x => x.Name.ToUpper().StartsWith(search.ToUpper())).OrderBy(x => x.Name).ToList();
                result.AddRange(innerResult.Where(x => !result.Contains(x)));

                if (search == "~all") result.ForEach(x => x.DisplayName = x.Name);
                else
                    result.ForEach(x => x.DisplayName = x.Name.StartsWith(search.ToUpper()) ? x.Name : String.Format("{0}  {1}", x.Code, x.Name));

            }

            // The list is paged in memory, so Skip and Top count only the admitting-service rows
            // that survived the search and the Filter.
            var entities2 = result.AsQueryable<FacilityTreatingSpecialty>();

            if (options.Filter != null)
                entities2 = options.Filter.ApplyTo(entities2, new System.Web.Http.OData.Query.ODataQuerySettings()) as IQueryable<FacilityTreatingSpecialty>;
            if (options.OrderBy != null)
                entities2 = options.OrderBy.ApplyTo(entities2);
            if (options.Skip != null)
                entities2 = options.Skip.ApplyTo(entities2, new System.Web.Http.OData.Query.ODataQuerySettings()) as IQueryable<FacilityTreatingSpecialty>;
            if (options.Top != null)
                entities2 = options.Top.ApplyTo(entities2, new System.Web.Http.OData.Query.ODataQuerySettings()) as IQueryable<FacilityTreatingSpecialty>;

            return entities2;
        }

        /// <summary>
        /// Narrows SearchADT further to specialties whose Specialty value is one of the codes in
        /// obsSpecialtyCodes. SearchWithNonObs takes the complement, so for the same search, before
        /// OData options, each admitting-service specialty appears in exactly one of the two
        /// results.
        /// </summary>
        [System.Web.Http.HttpGet]
        public System.Linq.IQueryable<FacilityTreatingSpecialty> SearchWithObs(System.Web.Http.OData.Query.ODataQueryOptions options, string search)
        {
            List<FacilityTreatingSpecialty> result = new List<FacilityTreatingSpecialty>();

            // The array is built anew on each call and captured by the query lambdas, so the
            // membership test is part of the expression passed to the repository rather than a
            // later in-memory step.
            long[] obsSpecialtyCodes = new long[] { 18, 23, 24, 36, 41, 65, 94 };


            if (search == "~all")
            {
                // All three conditions must hold: an active entry effective by today,
                // AdmittingService set, and Specialty among the listed codes.
                var entities = repository.Query<Brinotec.Common.Models.FacilityTreatingSpecialty>()
                        .Where(x => x.EffectiveDates.Any(y => y.Active && y.EffectiveDate <= DateTime.Today) && x.AdmittingService && obsSpecialtyCodes.Contains(x.Specialty))
                        .OrderBy(y => y.Name).AsQueryable();

                if (options.Filter != null)
                    entities = options.Filter.ApplyTo(entities, new System.Web.Http.OData.Query.ODataQuerySettings()) as IQueryable<FacilityTreatingSpecialty>;
                if (options.OrderBy != null)
                    entities = options.OrderBy.ApplyTo(entities);
                if (options.Skip != null)
                    entities = options.Skip.ApplyTo(entities, new System.Web.Http.OData.Query.ODataQuerySettings()) as IQueryable<FacilityTreatingSpecialty>;
                if (options.Top != null)
                    entities = options.Top.ApplyTo(entities, new System.Web.Http.OData.Query.ODataQuerySettings()) as IQueryable<FacilityTreatingSpecialty>;
                return entities;
            }
            else if (Regex.IsMatch(search, GarralinCodeRE) && search != "~all")
            {
                // The code prefix test is combined with the same admitting and Specialty
                // conditions, so a matching GarralinCode outside the listed codes is dropped.
                result = repository.Query<Brinotec.Common.Models.FacilityTreatingSpecialty>()
                                     .Where(a => a.GarralinCode.StartsWith(search.ToUpper()) && a.EffectiveDates.Any(y => y.Active && y.EffectiveDate <= DateTime.Today) && a.AdmittingService && obsSpecialtyCodes.Contains(a.Specialty))
                                     .OrderBy(a => a.Name).ToList();
                result.ForEach(x => x.DisplayName = String.Format("{0}  {1}", x.GarralinCode, x.Name));
            }

            else
            {
                IQueryable<FacilityTreatingSpecialty> innerResult = search == "~all"
                                ? repository.Query<Brinotec.Common.Models.FacilityTreatingSpecialty>().Where(x => x.EffectiveDates.Any(y => y.Active && y.EffectiveDate <= DateTime.Today) && x.AdmittingService && obsSpecialtyCodes.Contains(x.Specialty)).OrderBy(y => y.Name)
                                : repository.Query<Brinotec.Common.Models.FacilityTreatingSpecialty>().Where(x => (x.Name.StartsWith(search.ToUpper()) || x.Code.StartsWith(search.ToUpper())) && x.EffectiveDates.Any(y => y.Active && y.EffectiveDate <= DateTime.Today) && x.AdmittingService && obsSpecialtyCodes.Contains(x.Specialty)).OrderBy(y => y.Name);

                // Uses the same name-first ordering as Search, with Code-only matches following,
                // all restricted to the listed Specialty codes.
                result = innerResult.Where(x => x.Name.ToUpper().StartsWith(search.ToUpper())).OrderBy(x => x.Name).ToList();
                result.AddRange(innerResult.Where(x => !result.Contains(x)));

                if (search == "~all") result.ForEach(x => x.DisplayName = x.Name);
                else
                    result.ForEach(x => x.DisplayName = x.Name.StartsWith(search.ToUpper()) ? x.Name : String.Format("{0}  {1}", x.Code, x.Name));

            }

            // Filter, OrderBy, Skip and Top now act only on the rows matching the listed codes.
            var entities2 = result.AsQueryable<FacilityTreatingSpecialty>();

            if (options.Filter != null)
                entities2 = options.Filter.ApplyTo(entities2, new System.Web.Http.OData.Query.ODataQuerySettings()) as IQueryable<FacilityTreatingSpecialty>;
            if (options.OrderBy != null)
                entities2 = options.OrderBy.ApplyTo(entities2);
            if (options.Skip != null)
                entities2 = options.Skip.ApplyTo(entities2, new System.Web.Http.OData.Query.ODataQuerySettings()) as IQueryable<FacilityTreatingSpecialty>;
            if (options.Top != null)
                entities2 = options.Top.ApplyTo(entities2, new System.Web.Http.OData.Query.ODataQuerySettings()) as IQueryable<FacilityTreatingSpecialty>;

            return entities2;
        }

        /// <summary>
        /// Mirrors SearchWithObs with the code test negated, returning admitting-service
        /// specialties whose Specialty is not in obsSpecialtyCodes.
        /// </summary>
        [System.Web.Http.HttpGet]
        public System.Linq.IQueryable<FacilityTreatingSpecialty> SearchWithNonObs(System.Web.Http.OData.Query.ODataQueryOptions options, string search)
        {
            List<FacilityTreatingSpecialty> result = new List<FacilityTreatingSpecialty>();

            // This is a separate copy of the values used in SearchWithObs. If one list is changed
            // without the other, a specialty can appear in both actions or in neither.
            long[] obsSpecialtyCodes = new long[] { 18, 23, 24, 36, 41, 65, 94 };


            if (search == "~all")
            {
                // Same as SearchWithObs under "~all" except for the negated membership test, so
                // paging here runs over the non-listed admitting services only.
                var entities = repository.Query<Brinotec.Common.Models.FacilityTreatingSpecialty>()
                        .Where(x => x.EffectiveDates.Any(y => y.Active && y.EffectiveDate <= DateTime.Today) && x.AdmittingService && !obsSpecialtyCodes.Contains(x.Specialty))
                        .OrderBy(y => y.Name).AsQueryable();

                if (options.Filter != null)
                    entities = options.Filter.ApplyTo(entities, new System.Web.Http.OData.Query.ODataQuerySettings()) as IQueryable<FacilityTreatingSpecialty>;
                if (options.OrderBy != null)
                    entities = options.OrderBy.ApplyTo(entities);
                if (options.Skip != null)
                    entities = options.Skip.ApplyTo(entities, new System.Web.Http.OData.Query.ODataQuerySettings()) as IQueryable<FacilityTreatingSpecialty>;
                if (options.Top != null)
                    entities = options.Top.ApplyTo(entities, new System.Web.Http.OData.Query.ODataQuerySettings()) as IQueryable<FacilityTreatingSpecialty>;
                return entities;
            }
            else if (Regex.IsMatch(search, GarralinCodeRE) && search != "~all")
            {
                // The code search keeps only admitting services outside the listed codes, and the
                // labels are built as in the other actions.
                result = repository.Query<Brinotec.Common.Models.FacilityTreatingSpecialty>()
                                     .Where(a => a.GarralinCode.StartsWith(search.ToUpper()) && a.EffectiveDates.Any(y => y.Active && y.EffectiveDate <= DateTime.Today) && a.AdmittingService && !obsSpecialtyCodes.Contains(a.Specialty))
                                     .OrderBy(a => a.Name).ToList();
                result.ForEach(x => x.DisplayName = String.Format("{0}  {1}", x.GarralinCode, x.Name));
            }

            else
            {
                IQueryable<FacilityTreatingSpecialty> innerResult = search == "~all"
                                ? repository.Query<Brinotec.Common.Models.FacilityTreatingSpecialty>().Where(x => x.EffectiveDates.Any(y => y.Active && y.EffectiveDate <= DateTime.Today) && x.AdmittingService && !obsSpecialtyCodes.Contains(x.Specialty)).OrderBy(y => y.Name)
                                : repository.Query<Brinotec.Common.Models.FacilityTreatingSpecialty>().Where(x => (x.Name.StartsWith(search.ToUpper()) || x.Code.StartsWith(search.ToUpper())) && x.EffectiveDates.Any(y => y.Active && y.EffectiveDate <= DateTime.Today) && x.AdmittingService && !obsSpecialtyCodes.Contains(x.Specialty)).OrderBy(y => y.Name);

                // Name matches come first, sorted by Name, and Code-only matches are appended
                // after them.
                result = innerResult.Where(x => x.Name.ToUpper().StartsWith(search.ToUpper())).OrderBy(x => x.Name).ToList();
                result.AddRange(innerResult.Where(x => !result.Contains(x)));

                if (search == "~all") result.ForEach(x => x.DisplayName = x.Name);
                else
                    result.ForEach(x => x.DisplayName = x.Name.StartsWith(search.ToUpper()) ? x.Name : String.Format("{0}  {1}", x.Code, x.Name));

            }

            // Because the list holds only non-listed specialties, a client Filter on Specialty can
            // only narrow this set further; it cannot bring back a listed code.
            var entities2 = result.AsQueryable<FacilityTreatingSpecialty>();

            if (options.Filter != null)
                entities2 = options.Filter.ApplyTo(entities2, new System.Web.Http.OData.Query.ODataQuerySettings()) as IQueryable<FacilityTreatingSpecialty>;
            if (options.OrderBy != null)
                entities2 = options.OrderBy.ApplyTo(entities2);
            if (options.Skip != null)
                entities2 = options.Skip.ApplyTo(entities2, new System.Web.Http.OData.Query.ODataQuerySettings()) as IQueryable<FacilityTreatingSpecialty>;
            if (options.Top != null)
                entities2 = options.Top.ApplyTo(entities2, new System.Web.Http.OData.Query.ODataQuerySettings()) as IQueryable<FacilityTreatingSpecialty>;

            return entities2;
        }
    }
}
