/*
 * An EditViewModel subclass with only an empty constructor, so all behaviour comes from the base
 * class.
 */
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Commands;
using Brinotec.Client.Infrastructure.Services;

namespace Brinotec.Client.Infrastructure.ViewModel
{
    public class SiteParameterEditViewModel : EditViewModel
    {
        public SiteParameterEditViewModel()
        {
        }
    }
}
