/*
 * An empty class: PatientSearch has only a parameterless constructor and no fields, properties or
 * methods.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Prism.ViewModel;
using Brinotec.Client.Infrastructure.Events;
using Microsoft.Practices.Prism.Commands;
using Brinotec.Client.Infrastructure.Services;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using System.ComponentModel.Composition;
using GalaSoft.MvvmLight.Command;
using Telerik.Windows.Controls.GridView;

namespace Brinotec.Client.Infrastructure.ViewModelHelpers
{
    public class PatientSearch
    {
        public PatientSearch()
        {
        }
    }
}
