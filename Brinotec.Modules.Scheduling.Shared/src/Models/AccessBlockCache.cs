/*
 * Holds the access blocks for one resource over a Start to End window, tagged with a version
 * string. The getter returns a fresh list copy each time, so callers cannot edit the stored blocks
 * through it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brinotec.Modules.Scheduling.Models {
    public class AccessBlockCache {
        public AccessBlockCache() {
            this.AccessBlocks = new List<AccessBlock>();
        }

        public string ResourceId { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public string Version { get; set; }

        private IList<AccessBlock> accessBlocks;
        public List<AccessBlock> AccessBlocks {
            // Setting null makes every later read throw, because ToList rejects a null source.
            get { return this.accessBlocks.ToList(); }
            set { this.accessBlocks = value; }
        }
    }
}
