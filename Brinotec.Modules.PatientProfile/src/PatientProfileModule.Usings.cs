using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Modules.PatientProfile.Models;
using Brinotec.Modules.PatientProfile.ViewModels;
using Brinotec.Common;
using AutoMapper;

namespace Brinotec.Modules.PatientProfile
{
    public partial class PatientProfileModule : IModule
    {
    }
}
