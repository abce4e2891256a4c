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
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientInsurance.Events;
using Brinotec.Modules.PatientInsurance.Models;
using Brinotec.Modules.PatientInsurance.ViewModels;
using Brinotec.Modules.PatientInsurance.Views;
using NLog;

namespace Brinotec.Modules.PatientInsurance
{
    public partial class PatientInsuranceModule : IModule
    {
    }
}
