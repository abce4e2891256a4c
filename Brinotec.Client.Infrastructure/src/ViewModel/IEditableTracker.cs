/*
 * Extends IEditableObject with a settable IsDirty flag and a StateChanged event;
 * SourcePropertyChanged matches PropertyChangedEventHandler, so it can be attached to a source's
 * PropertyChanged.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Practices.Prism.ViewModel;
using Brinotec.Common.Models;

namespace Brinotec.Client.Infrastructure.ViewModel
{
    public interface IEditableTracker : IEditableObject
    {
        bool IsDirty { get; set; }

        event EventHandler StateChanged;

        void SourcePropertyChanged(object sender, PropertyChangedEventArgs args);
    }
}
