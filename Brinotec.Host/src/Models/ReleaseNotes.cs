/*
 * XML shape of an embedded release notes file: a Module attribute on the root, repeated Patch
 * elements, and Section elements holding Note text.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Brinotec.Host.Models
{
    public class ReleaseNotes
    {
        [XmlAttribute]
        public string Module { get; set; }
        /// <summary>
        /// With no wrapper element, each Patch sits directly under the root and becomes one list
        /// item.
        /// </summary>
        [XmlElement("Patch")]
        public List<Patch> Patches { get; set; }
    }

    public class Patch
    {
        [XmlAttribute]
        public string Name { get; set; }
        [XmlAttribute]
        public string ReleaseDate { get; set; }
        [XmlAttribute]
        public string Type { get; set; }
        [XmlElement("Section")]
        public List<Section> Sections { get; set; }
    }

    public class Section
    {
        [XmlAttribute]
        public string Name { get; set; }
        [XmlElement("Note")]
        public List<string> Notes { get; set; }
    }
}
