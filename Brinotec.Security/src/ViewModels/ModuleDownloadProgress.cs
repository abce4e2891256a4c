/*
 * Holds one Prism module's download progress for binding, with a readable display name built from
 * the module name. The byte-count setters raise change notice only on a real change and also
 * notify DownloadPercentage, which is computed on read.
 */
using System.Linq;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.ViewModel;
using System.Text.RegularExpressions;

namespace Brinotec.Security.ViewModels
{
    public class ModuleDownloadProgress : NotificationObject
    {
        private long bytesReceived;
        private long totalBytesReceived;
        private string name;
        private string displayName;

        public long BytesReceived
        {
            get { return bytesReceived; }
            set 
            {
                if(bytesReceived != value)
                {
                    bytesReceived = value;
                    RaisePropertyChanged(() => BytesReceived);
                    RaisePropertyChanged(() => DownloadPercentage);
                }
            }
        }

        public long TotalBytesReceived
        {
            get { return totalBytesReceived; }
            set 
            {
                if (totalBytesReceived != value)
                {
                    totalBytesReceived = value;
                    RaisePropertyChanged(() => TotalBytesReceived);
                    RaisePropertyChanged(() => DownloadPercentage); 
                }
            }
        }

        public int DownloadPercentage
        {
            get
            {
                // Before any data the result is 0. Once received reaches or passes the total, or
                // the total is 0 with bytes received, it is 100, so the division below never sees
                // a zero total.
                if(bytesReceived == 0 && totalBytesReceived == 0)
                {
                    return 0;
                }
                else if(bytesReceived < totalBytesReceived)
                {
                    // Multiplying before dividing keeps precision: 250 of 1000 bytes gives 25000 /
                    // 1000 = 25.
                    return (int)((bytesReceived * 100) / totalBytesReceived);
                }
                else
                {
                    return 100;
                }
            }
        }

        public string Name
        {
            get { return name; }
            set 
            {
                if (name != value)
                {
                    name = value;
                    RaisePropertyChanged(() => Name);
                } 
            }
        }

        public string DisplayName
        {
            get { return displayName; }
            set 
            {
                if (displayName != value)
                {
                    displayName = value;
                    RaisePropertyChanged(() => DisplayName);
                } 
            }
        }

        public ModuleDownloadProgress(ModuleInfo m)
        {
            Name = m.ModuleName;
            // A space goes before each capital not preceded by an underscore, then "Module" is
            // dropped: "PatientAdtModule" becomes " Patient Adt ", with its leading and trailing
            // spaces kept.
            string formattedModuleName = Regex.Replace(m.ModuleName, "(?<!_)([A-Z])", " $1");
            formattedModuleName = formattedModuleName.Replace("Module", string.Empty);

            // Names containing Adt or Cqm are shown wholly upper-cased, so that example becomes "
            // PATIENT ADT ".
            if (formattedModuleName.Contains("Adt") || formattedModuleName.Contains("Cqm"))
            {
                formattedModuleName = formattedModuleName.ToUpper();
            }
            DisplayName = formattedModuleName;
        }
    }
}
