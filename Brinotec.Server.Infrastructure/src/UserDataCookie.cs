/*
 * Holds a server id, user id, facilities and roles; ToString writes them as JSON under the keys s,
 * f, u and r, and the string constructor reads them back. Json.NET builds the object through the
 * parameterless constructor and fills the private setters because of JsonProperty, so the string
 * constructor never calls itself.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Brinotec.Infrastructure
{
    public class UserDataCookie
    {
        public UserDataCookie(string server, string user, IEnumerable<string> facility, IEnumerable<string> roles)
        {
            ServerId = server;
            // ToList copies the sequences and throws ArgumentNullException if facility or roles is
            // null.
            Facilities = facility.ToList();
            Roles = roles.ToList();
            UserId = user;
        }

        public UserDataCookie()
        {
            Roles = new List<string>();
            Facilities = new List<string>();
            ServerId = string.Empty;
            UserId = string.Empty;
        }

        public UserDataCookie(string cookie)
        {
            // Keys absent from the JSON keep the parameterless defaults; the JSON literal null
            // returns null here, and the next line then throws.
            var cookieData = JsonConvert.DeserializeObject<UserDataCookie>(cookie);

            Roles = cookieData.Roles;
            Facilities = cookieData.Facilities;
            ServerId = cookieData.ServerId;
            UserId = cookieData.UserId;
        }

        [JsonProperty("s")]
        public string ServerId { get; private set; }

        [JsonProperty("f")]
        public IList<string> Facilities { get; private set; }

        [JsonProperty("u")]
        public string UserId { get; private set; }

        [JsonProperty("r")]
        public IList<string> Roles { get; private set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

}
