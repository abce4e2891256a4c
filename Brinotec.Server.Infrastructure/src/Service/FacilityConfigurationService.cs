/*
 * Reads every Server element of Config/Facilities.xml under the application's physical path once,
 * in the constructor, and answers later lookups from that in-memory list. A missing Id attribute
 * or a missing ShortName, Namespace, UserName, Password, ServerName or Port element throws
 * NullReferenceException during construction, and a non-numeric Port throws FormatException.
 * MinPool, MaxPool and ConnectionLifeTime default to 0 and LogFile to null when absent. Edits to
 * the file are seen only by a newly created instance.
 */
using Brinotec.Infrastructure.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Hosting;
using System.Xml.Linq;

namespace Brinotec.Infrastructure.Service
{
	public class FacilityConfigurationService : IFacilityConfigurationService
	{
		public FacilityConfigurationService()
		{
			Initialize();
		}

		public string RootPath
		{
			get { return HostingEnvironment.ApplicationPhysicalPath + "Config/"; }
		}

		private List<ServerConfiguration> Configurations
		{
			get;
			set;
		}

		public ServerConfiguration Get(string serverId)
		{
			// Find compares ids with ordinal string equality and returns null when none matches;
			// with duplicate ids, the first in file order wins.
			return Configurations.Find(x => x.Id == serverId);
		}

		public IList<ServerConfiguration> Get()
		{
			return Configurations;
		}
    
		private void Initialize()
		{
			Configurations = XElement.Load(RootPath + @"Facilities.xml")
				.Elements("Server")
				.Select(f => (
						new ServerConfiguration
						{
							Id= f.Attribute("Id").Value,
							Name = f.Element("ShortName").Value,
							NameSpace = f.Element("Namespace").Value,
							UserName = f.Element("UserName").Value,
							Password = f.Element("Password").Value,
							Server = f.Element("ServerName").Value,
							Port = Convert.ToInt32(f.Element("Port").Value),
							MinPool = f.Element("MinPool") == null ? 0 : Convert.ToInt32(f.Element("MinPool").Value),
							MaxPool = f.Element("MaxPool") == null ? 0 : Convert.ToInt32(f.Element("MaxPool").Value),
							ConnectionLifeTime = f.Element("ConnectionLifeTime") == null ? 0 : Convert.ToInt32(f.Element("ConnectionLifeTime").Value),
							LogFile = f.Element("LogFile") == null ? null : f.Element("LogFile").Value
						}))
				.ToList();
		}
	}
}
