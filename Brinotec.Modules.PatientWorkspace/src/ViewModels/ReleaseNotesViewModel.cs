/*
 * Holds the title and the absolute address of the release notes page for a navigable view. Both
 * properties raise change notifications so bound views refresh. The address is built from
 * AppContext.BaseUri each time navigation initializes the view model.
 */
using System;
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure.ViewModel;

namespace Brinotec.Modules.PatientWorkspace.ViewModels
{
    /// <summary>
    /// NonShared gives each import its own instance.
    /// </summary>
    [Export]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public class ReleaseNotesViewModel : NavigationAwareViewModel
    {
        public ReleaseNotesViewModel()
        {
            Title = "Release Notes";
        }
        private Uri uriString;
        public Uri UriString
        {
            get { return uriString; }
            set
            {
                uriString = value;
                RaisePropertyChanged(() => UriString);
            }
        }

        private string title;
        public string Title
        {
            get { return title; }
            set 
            {
                title = value;
                RaisePropertyChanged(() => Title);
            }
        }

        public override void Initialize(NavigationContext navigationContext)
        {
            // The format appends "web/ReleaseNotes/Index/1" straight onto BaseUri, so the base
            // needs its trailing slash. A result that isn't absolute makes the Uri constructor
            // throw UriFormatException.
            UriString = new Uri(string.Format("{0}web/ReleaseNotes/Index/1", AppContext.BaseUri), UriKind.Absolute);
            base.Initialize(navigationContext);
        }
    }
}
