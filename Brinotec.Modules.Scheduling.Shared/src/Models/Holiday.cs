/*
 * Model of a holiday: its date, its name and a free-form status string.
 */
namespace Brinotec.Modules.Scheduling.Models
{
    using System;
    using Common;

    public class Holiday : Model<string>
    {
        public DateTime DateTime { get; set; }    
        public string Name { get; set; }
        public string Status { get; set; }
    }
}
