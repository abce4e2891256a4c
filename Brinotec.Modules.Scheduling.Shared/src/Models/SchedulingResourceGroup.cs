/*
 * A master-data model with a long key that names a group and its optional inactivation date. Its
 * list starts out empty, so GrouvellaTos is never null until a caller assigns null.
 */
using System;
using System.Collections.Generic;
using Brinotec.Common;

namespace Brinotec.Modules.Scheduling.Models
{
    /// <summary>
    /// A named group of scheduling resources.
    /// </summary>
    public class SchedulingResourceGroup : Model<long>, IMasterData
    {
        private IList<ResourceGrouvellaTo> grouvellaTos = new List<ResourceGrouvellaTo>();

        public string Name { get; set; }

        public DateTime? InactivationDate { get; set; }

        public IList<ResourceGrouvellaTo> GrouvellaTos
        {
            get { return grouvellaTos; }
            set { grouvellaTos = value; }
        }
    }
}
