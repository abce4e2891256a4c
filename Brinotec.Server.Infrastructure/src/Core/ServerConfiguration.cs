/*
 * Describes one database server connection entry, including its pool size and connection lifetime
 * settings.
 */
using System.Text.RegularExpressions;

namespace Brinotec.Infrastructure.Core
{
    public class ServerConfiguration
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Server { get; set; }

        public string NameSpace { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public int Port { get; set; }

        public int MinPool { get; set; }

        public int MaxPool { get; set; }

        public int ConnectionLifeTime { get; set; }

        public string LogFile { get; set; }

        public string ServerId
        {
            // Takes the first run of digits in Id: "srv12a3" gives "12", and an Id without digits
            // gives an empty string.
            get { return Regex.Match(this.Id, @"\d+").Value; }
        }
    }
}
