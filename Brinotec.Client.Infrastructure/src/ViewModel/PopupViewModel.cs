using System;
using System.Windows;

using GalaSoft.MvvmLight;

using Microsoft.Practices.Prism.Interactivity;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.ViewModel;

using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.ServiceLocation;

using Brinotec.Client.Infrastructure.Events;

using System.ComponentModel.Composition;

using Brinotec.Client.Infrastructure.Services;

namespace Brinotec.Client.Infrastructure.ViewModel
{
    /// <summary>
    /// A ViewModel that serves as the base class for all "Edit" ViewModels in the 
    /// Patient Insurance module. 
    /// </summary>
    public class PopupViewModel : ViewModelBase
    {

        #region Properties

     

        #region Imports

        // The service that will delegate edit logic
        /// <summary>
        /// Gets or sets the PopupUseCaseService that will be used to delegate UI and data related logic.
        /// </summary>
        [Import]
        public PopupUseCaseService PopupUseCaseService { get; set; }

        #endregion

            /// <summary>
        /// Implemented by derived classes when the ViewModel is not instantiated via dependency injection.
        /// In this case it is passed the required data.
        /// </summary>
        public virtual void Initialize(params Object[] args)
        {
        }

        /// <summary>
        /// Empty by default. Derived popups override it to clear their state.
        /// </summary>
        public virtual void Reset()
        { 
        
        }
        #endregion
    }
}
