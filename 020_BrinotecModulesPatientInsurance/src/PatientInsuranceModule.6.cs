using System.ComponentModel.Composition;
using System.Linq.Expressions;
using System.Windows;
using AutoMapper;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Mapping;
using Brinotec.Client.Infrastructure.Navigation;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Common.Events;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientInsurance.Events;
using Brinotec.Modules.PatientInsurance.Logic;
using Brinotec.Modules.PatientInsurance.Models;
using Brinotec.Modules.PatientInsurance.ViewModels;
using Brinotec.Modules.PatientInsurance.Views;
using Brinotec.Modules.PatientProfile.Infrastructure.Services;
using NLog;

namespace Brinotec.Modules.PatientInsurance
{
    [ModuleExport( typeof ( PatientInsuranceModule ) )]
    public partial class PatientInsuranceModule : IModule
    {
    }
}
