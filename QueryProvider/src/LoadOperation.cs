using System.Net;

using System.Collections.Generic;

namespace QueryProvider {
    /// <summary>
    /// This is returned before the request completes, so results are read by subscribing to Entity.
    /// Cookie is set on success before OnNext, so an OnNext handler can read it.
    /// </summary>
    public class LoadOperation<T> {
        /// <summary>
        /// Gets or sets the entities that subscribers will be retrieving.
        /// </summary>
        /// <value>The entities.</value>
        public System.Reactive.Subjects.Subject<List<T>> Entities { get; set; }

        /// <summary>
        /// Gets or sets the entity.
        /// </summary>
        /// <value>The entity.</value>
        public System.Reactive.Subjects.Subject<T> Entity { get; set; }

        /// <summary>
        /// Gets or sets the cookie that is returned from the post/put
        /// </summary>
        /// <value>The cookie.</value>
        public CookieCollection Cookie { get; set; }
    }

}
