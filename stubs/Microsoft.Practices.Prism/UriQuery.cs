// Stand-in for Prism 4's UriQuery: the name/value pairs of a navigation URI's query string.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Microsoft.Practices.Prism
{
    /// <summary>
    /// Query string pairs. ToString gives "?a=1&amp;b=2" (empty when there are none), so a view name plus a query is a
    /// navigation URI.
    /// </summary>
    public class UriQuery : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly List<KeyValuePair<string, string>> entries = new List<KeyValuePair<string, string>>();

        public UriQuery()
        {
        }

        /// <summary>
        /// Parses a query string, with or without its leading '?'.
        /// </summary>
        public UriQuery(string query)
        {
            if (string.IsNullOrEmpty(query))
            {
                return;
            }

            foreach (var part in query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var separator = part.IndexOf('=');
                var name = separator < 0 ? part : part.Substring(0, separator);
                var value = separator < 0 ? string.Empty : part.Substring(separator + 1);
                this.Add(Uri.UnescapeDataString(name), Uri.UnescapeDataString(value));
            }
        }

        /// <summary>
        /// The first value stored under the name, or null.
        /// </summary>
        public string this[string key]
        {
            get
            {
                foreach (var entry in this.entries)
                {
                    if (string.Equals(entry.Key, key, StringComparison.Ordinal))
                    {
                        return entry.Value;
                    }
                }

                return null;
            }
        }

        public void Add(string name, string value)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            this.entries.Add(new KeyValuePair<string, string>(name, value));
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return this.entries.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public override string ToString()
        {
            if (this.entries.Count == 0)
            {
                return string.Empty;
            }

            var builder = new StringBuilder("?");
            builder.Append(string.Join("&", this.entries.Select(e => Uri.EscapeDataString(e.Key) + "=" + Uri.EscapeDataString(e.Value ?? string.Empty))));
            return builder.ToString();
        }
    }
}
