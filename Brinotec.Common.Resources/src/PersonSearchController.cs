/*
 * Serves person lookups from a search string. The text is classified as ~all, an SSN, an NPI or
 * free text, and matching PersonSearch records are loaded through the repository. Each record gets
 * a DisplayName showing the field that matched and is copied into a Person. Name matches are
 * listed first, and the caller's OData filter, order, skip and top are applied last, over the
 * in-memory list. Only the ~all path applies those options to the repository query itself.
 */
using System.Linq;
using System.Web.Http;
using System.Web.Http.OData.Query;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Documentation;
using Brinotec.Infrastructure.Repository;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Brinotec.Common.Resources
{
    public class PersonSearchController : ApiController
    {
        /// <summary>
        /// The patterns are unanchored, so Search pairs each one with an exact length check to make
        /// the whole string match.
        /// </summary>
        public const string VaRE = "[0-9]{3}";
        public const string SsnRE = "[0-9]{9,9}";
        public const string NpiRE = "[0-9a-zA-Z]{10,10}";

        public IQueryRepository Repository { get; set; }

        public PersonSearchController(IQueryRepository repository)
        {
            Repository = repository;
        }

        /// <summary>
        /// Gets an IQueryable of person
        /// </summary>
        /// <returns>An IQueryable of Person</returns>
        [HttpGet]
        [ApiDoc("Gets an IQueryable of person from the BMW.PERSON table")]
        [ApiParameterDoc("search", "Two of more character string")]
        public IQueryable<Person> Search(ODataQueryOptions options, string search)
        {
            var personSearch = new List<PersonSearch>();
            var persons = new List<Person>();

            // Dispatch on the shape of the search text. ~all returns everyone. Exactly nine
            // digits, e.g. "123456789", is an exact SSN lookup. Exactly ten letters or digits is
            // an exact NPI lookup. Anything else is a prefix search. A null search passes this
            // test and then throws ArgumentNullException from Regex.IsMatch.
            if (search == "~all")
            {
                var people = Repository.Query<Person>().OrderBy(x => x.Name).AsQueryable();
                if (options.Filter != null)
                {
                    // Filter.ApplyTo returns a non-generic IQueryable, hence the cast. The options
                    // run as filter, order, skip, top, so paging acts on the filtered and sorted
                    // set.
                    people = (IQueryable<Person>)options.Filter.ApplyTo(people, new ODataQuerySettings());
                }
                if (options.OrderBy != null)
                {
                    people = options.OrderBy.ApplyTo(people);
                }
                if (options.Skip != null)
                {
                    people = options.Skip.ApplyTo(people, new ODataQuerySettings());
                }
                if (options.Top != null)
                {
                    people = options.Top.ApplyTo(people, new ODataQuerySettings());
                }
                return people;
            }
            else if (Regex.IsMatch(search, SsnRE) && search.Length == 9 && search != "~all")
            {
                // search SSN
                personSearch = Repository.Query<PersonSearch>().Where(a => a.Ssn.Equals(search.ToUpper())).OrderBy(x => x.Name).ToList();
            }
            else if (Regex.IsMatch(search, NpiRE) && search.Length == 10 && search != "~all")
            {
                // search NPI
                personSearch = Repository.Query<PersonSearch>().Where(a => a.Npi.Equals(search.ToUpper())).OrderBy(x => x.Name).ToList();
            }
            else
            {
                // Free-text search. It matches the upper-cased text as a prefix of name, nickname,
                // code, both Garralin fields, DEA or initial, or as an exact VA value.
                personSearch = (search != "~all" ? Repository.Query<PersonSearch>().Where(a => a.Name.StartsWith(search.ToUpper()) || a.NickName.StartsWith(search.ToUpper()) || a.Code.StartsWith(search.ToUpper()) || a.GarralinLocalCode.StartsWith(search.ToUpper()) || a.GarralinAdcIndex.StartsWith(search.ToUpper()) || a.Dea.StartsWith(search.ToUpper()) || a.Initial.StartsWith(search.ToUpper()) || a.Va.Equals(search.ToUpper())).OrderBy(x => x.Name).ToList() : Repository.Query<PersonSearch>().OrderBy(x => x.Name).ToList());
            }
            // search Service section
            if ((personSearch == null || personSearch.Count() <= 0))
            {
                // If the chosen lookup found nothing, the text is retried as a service section
                // name prefix. For example, an unmatched nine-digit string is then tried against
                // section names.
                personSearch = Repository.Query<PersonSearch>().Where(a => a.ServiceSection.Name.StartsWith(search.ToUpper())).OrderBy(x => x.Name).ToList();
            }

            if (personSearch != null || personSearch.Count() >= 0)
            {
                var temp = new List<Person>();
                foreach (var p in personSearch)
                {
                    // The first field in this order that starts with the search text decides the
                    // label. A Name match gives Name alone. A match on any later field gives that
                    // field's value, two spaces, then Name. With no match, the label is Name
                    // alone.
                    if (p.Name.StartsWith(search.ToUpper()))
                    {
                        p.DisplayName = p.Name;
                    }
                    else if (!string.IsNullOrEmpty(p.Code) && p.Code.StartsWith(search.ToUpper()))
                    {
                        // E.g. search "ab" with Code "AB12" and Name "DOE" gives "AB12  DOE".
                        p.DisplayName = p.Code + "  " + p.Name;
                    }
                    else if (!string.IsNullOrEmpty(p.GarralinAdcIndex) && p.GarralinAdcIndex.StartsWith(search.ToUpper()))
                    {
                        p.DisplayName = p.GarralinAdcIndex + "  " + p.Name;
                    }
                    else if (!string.IsNullOrEmpty(p.GarralinLocalCode) && p.GarralinLocalCode.StartsWith(search.ToUpper()))
                    {
                        p.DisplayName = p.GarralinLocalCode + "  " + p.Name;
                    }
                    else if (!string.IsNullOrEmpty(p.Initial) && p.Initial.StartsWith(search.ToUpper()))
                    {
                        p.DisplayName = p.Initial + "  " + p.Name;
                    }
                    else if (!string.IsNullOrEmpty(p.NickName) && p.NickName.StartsWith(search.ToUpper()))
                    {
                        p.DisplayName = p.NickName + "  " + p.Name;
                    }
                    else if (p.ServiceSection != null && p.ServiceSection.Name.StartsWith(search.ToUpper()))
                    {
                        p.DisplayName = p.ServiceSection.Name + "  " + p.Name;
                    }
                    else if (!string.IsNullOrEmpty(p.Ssn) && p.Ssn.StartsWith(search.ToUpper()))
                    {
                        p.DisplayName = p.Ssn + "  " + p.Name;
                    }
                    else if (!string.IsNullOrEmpty(p.Va) && p.Va.StartsWith(search.ToUpper()))
                    {
                        p.DisplayName = p.Va + "  " + p.Name;
                    }
                    else if (!string.IsNullOrEmpty(p.Npi) && p.Npi.StartsWith(search.ToUpper()))
                    {
                        p.DisplayName = p.Npi + "  " + p.Name;
                    }
                    else if (!string.IsNullOrEmpty(p.Dea) && p.Dea.StartsWith(search.ToUpper()))
                    {
                        p.DisplayName = p.Dea + "  " + p.Name;
                    }
                    else
                    {
                        p.DisplayName = p.Name;
                    }

                    // Only these fields are copied, so SSN, NPI, DEA and code values are not set
                    // on the returned Person.
                    temp.Add(new Person
                    {
                        Id = p.Id,
                        DisplayName = p.DisplayName,
                        InactiveDate = p.InactiveDate,
                        Initial = p.Initial,
                        IsProvider = p.IsProvider,
                        Name = p.Name,
                        NickName = p.NickName,
                        Title = p.Title,
                        MailCode = p.MailCode
                    });
                }

                // Rows whose Name starts with the search text come first, sorted by Name. The rest
                // follow, sorted by DisplayName, so "ABBOTT" precedes "AB12  DOE".
                persons = temp.Where(x => x.Name.ToUpper().StartsWith(search.ToUpper())).OrderBy(x => x.Name).ToList();
                // The exclusion works because persons holds the same objects that were taken from
                // temp.
                persons.AddRange(temp.Where(x => !persons.Contains(x)).OrderBy(x => x.DisplayName).ToList());
            }

            // These options are applied in memory after the custom ordering, so a client $orderby
            // replaces that ordering.
            var data = persons.AsQueryable();
            if (options.Filter != null)
            {
                data = (IQueryable<Person>)options.Filter.ApplyTo(data, new ODataQuerySettings());
            }
            if (options.OrderBy != null)
            {
                data = options.OrderBy.ApplyTo(data);
            }
            if (options.Skip != null)
            {
                data = options.Skip.ApplyTo(data, new ODataQuerySettings());
            }
            if (options.Top != null)
            {
                data = options.Top.ApplyTo(data, new ODataQuerySettings());
            }
            return data;
           
        }


    }
}
