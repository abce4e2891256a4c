/*
 * Holds the ADT filter and view-mode state as one MEF-exported instance shared by everything that
 * imports it: the ward list, selected wards, status categories with their colours, selected
 * statuses and the current view mode. Initialize builds the composite commands, fills the status
 * categories and subscribes to division changes. It must run before CurrentViewMode is set,
 * because the setter executes ViewModeChangedCommand. Other parts can register handlers on the
 * composite commands, and a division change empties Wards on the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using Brinotec.Client.Infrastructure.ViewModel;
using Microsoft.Practices.Prism.Commands;
using Brinotec.Common.Models;
using System.Windows.Input;
using System.Reflection;
using Microsoft.Practices.Prism;
using System.Windows;
using System.Windows.Media;
using Brinotec.Modules.Adt.Shared.Models;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.Events;

namespace Brinotec.Modules.Adt.Model
{
  [Export]
  [PartCreationPolicy(CreationPolicy.Shared)]
  public class AdtStateViewModel : ViewModelBase
  {
    #region Static Fields

    /// <summary>
    /// The lock and the flag are static, so Initialize does its work at most once per process, not
    /// once per instance.
    /// </summary>
    static readonly object Locker = new Object();
    static bool _isInitialized;

    #endregion

    #region Fields

    bool showFilter;
    /// <summary>
    /// The collections are created together with the object, so bindings and AddRange calls never
    /// see null before Initialize runs.
    /// </summary>
    ObservableCollection<Ward> wards = new ObservableCollection<Ward>();
    ObservableCollection<Ward> selectedWards = new ObservableCollection<Ward>();
    ObservableCollection<AdtCategory> statuses = new ObservableCollection<AdtCategory>();
    ObservableCollection<AdtCategory> selectedStatuses = new ObservableCollection<AdtCategory>();
    AdtViewMode currentViewMode;

    #endregion

    #region Properties

    public bool ShowFilter
    {
      get { return showFilter; }
      set { showFilter = value; RaisePropertyChanged(() => ShowFilter); }
    }

    public ICommand OpenWardCommand { get; set; }

    public ICommand CloseWardCommand { get; set; }

    public CompositeCommand ViewModeChangedCommand { get; set; }

    public CompositeCommand RefreshAdtViewCommand { get; set; }

    public CompositeCommand ActiveGroupChangedCommand { get; set; }

    public CompositeCommand WardsLoadedCommand { get; set; }
    public ObservableCollection<Ward> Wards
    {
      get { return wards; }
      set { wards = value; RaisePropertyChanged(() => Wards); }
    }

    public ObservableCollection<Ward> SelectedWards
    {
      get { return selectedWards; }
      set { selectedWards = value; RaisePropertyChanged(() => SelectedWards); }
    }

    public ObservableCollection<AdtCategory> Statuses
    {
      get { return statuses; }
      set { statuses = value; RaisePropertyChanged(() => Statuses); }
    }

    public ObservableCollection<AdtCategory> SelectedStatuses
    {
      get { return selectedStatuses; }
      set { selectedStatuses = value; RaisePropertyChanged(() => SelectedStatuses); }
    }

    public AdtViewMode CurrentViewMode
    {
      get { return currentViewMode; }
      set
      {
        currentViewMode = value;
        RaisePropertyChanged(() => CurrentViewMode);
        // The property change is raised first, then the mode's name, such as "WardBeds", is passed
        // to every handler registered on the composite command.
        ViewModeChangedCommand.Execute(value.ToString());
      }
    }

    #endregion

    #region Public Methods

    public void Initialize()
    {
      lock (Locker)
      {
        if (_isInitialized) return;
        // The flag is set before the work below, so once one call has entered here every later
        // call returns immediately.
        _isInitialized = true;

        ViewModeChangedCommand = new CompositeCommand();
        RefreshAdtViewCommand = new CompositeCommand();
        ActiveGroupChangedCommand = new CompositeCommand();
        WardsLoadedCommand = new CompositeCommand();
        GetAdtStatuses();

         EventAggregator.Subscribe<DivisionChangedEvent>(OnDivisionChanged);
      }
    }

    public void OnDivisionChanged(DivisionChangedEvent args)
    {
      // The clear is queued on the UI dispatcher because Wards feeds bound views, so it happens
      // after this method returns.
      Deployment.Current.Dispatcher.BeginInvoke(() =>
      {
        Wards.Clear();        
      });
    }

    /// <summary>
    /// Changes each admission in place by taking the first health record number whose facility Id
    /// equals the current division ID as text; division 12, for example, matches Facility.Id "12".
    /// Admissions without a patient are skipped, and when nothing matches, the patient's
    /// HealthRecordNumber is left as it was.
    /// </summary>
    public void SetHrn(List<CurrentInpatientAdmission> admissions)
    {
      foreach (var currentAdmission in admissions)
      {
        if (currentAdmission.Patient == null) continue;

        var healthRecordNumber = currentAdmission.Patient.HealthRecordNumbers.FirstOrDefault(x => x.Facility.Id == AppContext.CurrentDivision.ID.ToString());
        if (healthRecordNumber != null)
        {
          currentAdmission.Patient.HealthRecordNumber = healthRecordNumber.RecordNumber;
        }
      }
    }

    private void GetAdtStatuses()
    {
      var statusList = GetValues(typeof(ADTStatus)).Select(status => new AdtCategory() { Status = (ADTStatus)status, CategoryBrush = GetCategoryBrush(status) }).ToList();
      Statuses.AddRange(statusList);
      // Every status starts selected, so no category is filtered out at first.
      SelectedStatuses.AddRange(Statuses);
    }

    private Brush GetCategoryBrush(object status)
    {
      var sts = (ADTStatus)status;
      var brush = new SolidColorBrush();
      switch (sts)
      {
        case ADTStatus.OccupiedBeds:
          brush.Color = Color.FromArgb(255, 78, 118, 162);
          break;
        case ADTStatus.Observation:
          brush.Color = Color.FromArgb(255, 174, 144, 55);
          break;
        case ADTStatus.AvailableBeds:
          brush.Color = Color.FromArgb(255, 62, 83, 41);
          break;
        case ADTStatus.OutOfService:
          brush.Color = Color.FromArgb(255, 148, 82, 80);
          break;
        case ADTStatus.SeriouslyIll:
          brush.Color = Color.FromArgb(255, 148, 184, 177);
          break;
        case ADTStatus.DoNotResuscitate:
          brush.Color = Color.FromArgb(255, 148, 184, 177);
          break;
      }
      // A status without a case keeps the default all-zero Color and gets null instead of a brush.
      // SeriouslyIll and DoNotResuscitate share one colour.
      if (brush.Color != new Color()) return brush;

      return null;
    }

    private static IEnumerable<object> GetValues(Type enumType)
    {
      if (!enumType.IsEnum)
      {
        throw new ArgumentException("Type '" + enumType.Name + "' is not an enum");
      }
      // IsLiteral keeps the enum's constant fields and drops its instance backing field. Each
      // constant is read with GetValue, whose argument is ignored for static fields, and is
      // returned boxed.
      return enumType.GetFields().Where(field => field.IsLiteral).Select(fieldInfo => fieldInfo.GetValue(enumType)).ToArray();
    }

    #endregion

  }
}
