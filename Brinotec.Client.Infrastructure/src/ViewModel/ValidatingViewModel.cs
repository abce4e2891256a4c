/*
 * Adds FluentValidation-based error reporting to a navigation view model through
 * INotifyDataErrorInfo. Validate runs the configured validator against the view model itself and
 * rebuilds the per-property error lists. It raises ErrorsChanged on the UI dispatcher for every
 * property whose errors were cleared or added. It also pushes the result into the can-execute
 * stream of DefaultValidatingCommand. Failures reported under EntityErrorIdentifier are also
 * copied into EntityError. Until BeginDirtyTracking has been called, Validate skips all of this
 * and reports true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;
using FluentValidation;
using FluentValidation.Results;
using Microsoft.Practices.Prism.ViewModel;
using Brinotec.Client.Infrastructure.ReactiveUI;
using Microsoft.Practices.Prism.Regions;

namespace Brinotec.Client.Infrastructure.ViewModel
{
    public abstract class ValidatingViewModel : NavigationControlViewModel, INotifyDataErrorInfo
    {
        #region validation control
        
        #region INotifyDataErrorInfo

        /// <summary>
        /// Validation failures whose PropertyName equals this text are also shown as EntityError;
        /// as a public field, it can be changed from outside.
        /// </summary>
        public string EntityErrorIdentifier = "EntityError";

        public string EntityError
        {
            get { return _entityError; }
            set
            {
                _entityError = value;
                RaisePropertyChanged(() => EntityError);

            }
        }

        private string _entityError;

        protected ValidatingViewModel()
        {
            ValidationErrors = new Dictionary<string, List<string>>();
            // Set before the command is created, because the can-execute observable reads this
            // value when it is subscribed and emits it first.
            DefaultCommandCanExecuteInitialValue = true;
            DefaultValidatingCommand = new ReactiveAsyncCommand(DefaultCommadCanExecuteObservable);
            DefaultValidatingCommand.RegisterAsyncObservable(ExecuteDefaultValidatingCommandObservable);
        }

        public override void ConfirmNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback)
        {
            // Navigation away is never blocked, because the callback is always called with true.
            continuationCallback(true);
        }

        /// <summary>
        /// Maps property names to their current error messages. A key with an empty list means the
        /// property was asked about or validated without errors.
        /// </summary>
        protected Dictionary<string, List<string>> ValidationErrors { get; set; }

        /// <summary>
        /// Raises errors changed event.
        /// </summary>
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        #region Public functions
        /// <summary>
        /// Gets the errors.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns></returns>
        public IEnumerable GetErrors(string propertyName)
        {
            // A null or empty name, which INotifyDataErrorInfo uses for entity-level errors,
            // returns null instead of a list.
            if (string.IsNullOrEmpty(propertyName))
            {
                return null;
            }

            // An unknown property gets an empty list added, so a named property never gets null
            // back, and the dictionary grows with each property asked about.
            CheckErrorCollectionForProperty(propertyName);

            return ValidationErrors[propertyName];
        }

        private void CheckErrorCollectionForProperty(string propertyName)
        {
            if (!ValidationErrors.ContainsKey(propertyName))
            {
                ValidationErrors[propertyName] = new List<string>();
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has errors.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance has errors; otherwise, <c>false</c>.
        /// </value>
        public bool HasErrors
        {
            get
            {
                // True when any property's list holds at least one message; the empty lists left
                // by GetErrors do not count.
                return ValidationErrors.Where(c => c.Value.Count > 0).Count() > 0;
            }
        }

        /// <summary>
        /// Removes the property error.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="error">The error.</param>
        private void RemovePropertyError(string propertyName, string error)
        {
            // Only an error that is actually present is removed, so ErrorsChanged fires only when
            // something changed.
            if (ValidationErrors.ContainsKey(propertyName) && ValidationErrors[propertyName].Contains(error))
            {
                ValidationErrors[propertyName].Remove(error);
                RaiseErrorsChanged(propertyName);
            }
        }

        private bool ClearAllErrors()
        {
            // Reports whether any list held a message before clearing. The keys remain in the
            // dictionary, each with an emptied list.
            IEnumerable<string> ProperyCollection = ValidationErrors.Select(x => x.Key);
            var somethingCleared = false;
            foreach (string item in ProperyCollection)
            {
                List<string> Errors = ValidationErrors[item];
                if (Errors.Count > 0)
                {
                    somethingCleared = true;
                }
                Errors.Clear();
            }
            return somethingCleared;
        }
        #endregion


        /// <summary>
        /// Raises the ErrorEvent.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected void RaiseErrorsChanged(string propertyName)
        {
            if (ErrorsChanged == null)
            {
                return;
            }
            // The event is raised later, on the UI thread, through the dispatcher, so handlers run
            // after the current call returns whatever thread called it.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                ErrorsChanged(this, new DataErrorsChangedEventArgs(propertyName));
            });
        }


        protected void RaiseErrorsChanged(List<string> propertyNames)
        {
            if (ErrorsChanged == null)
            {
                return;
            }
            // All names are raised in one dispatched batch, in list order.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                foreach (string item in propertyNames)
                {
                    ErrorsChanged(this, new DataErrorsChangedEventArgs(item));
                }
            });
        }

        #endregion

        #region Validation

        /// <summary>
        /// The validator used by the parameterless Validate. It must be set before dirty tracking
        /// starts, or ValidateInternal throws ArgumentNullException.
        /// </summary>
        protected virtual IValidator Validator { get; set; }

        private bool ValidateInternal(IValidator validator, object targetObject)
        {
            if (validator == null)
            {
                throw new ArgumentNullException("validator");
            }
            ValidationResult ValidationResult = validator.Validate(targetObject);

            // An entity error shown earlier is cleared on the dispatcher when this run reports
            // nothing under EntityErrorIdentifier.
            if (EntityError != null)
            {
                if (ValidationResult.Errors.FirstOrDefault(err => (err.PropertyName == EntityErrorIdentifier)) == null)
                {
                    Deployment.Current.Dispatcher.BeginInvoke(() => EntityError = null);
                }
            }

            // Records which properties had errors before clearing. They then get ErrorsChanged,
            // and drop their old messages from the view, even when the new run is valid.
            var propertyNames = new List<string>();
            foreach (var validationError in ValidationErrors)
            {
                if (!propertyNames.Contains(validationError.Key) && validationError.Value != null)
                {
                    if (validationError.Value.Count > 0)
                    {
                        propertyNames.Add(validationError.Key);
                    }
                }
            }

            // Every list is emptied before the new messages are added, so each run replaces the
            // errors rather than adding to them.
            ClearAllErrors();

            if (ValidationResult.IsValid)
            {
                if (propertyNames.Count > 0)
                {
                    RaiseErrorsChanged(propertyNames);
                }
                return true;
            }

            // Example: properties A and B had errors before, and this run fails only on B and C.
            // A, B and C all get ErrorsChanged, and afterwards only B and C hold messages.
            foreach (var error in ValidationResult.Errors)
            {
                var localError = error;
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    if (localError.PropertyName == EntityErrorIdentifier)
                    {
                        EntityError = localError.ErrorMessage;
                    }
                });

                // Entity-level failures are stored like any property error, under the
                // EntityErrorIdentifier key, as well as being copied into EntityError.
                CheckErrorCollectionForProperty(error.PropertyName);

                ValidationErrors[error.PropertyName].Add(error.ErrorMessage);
                if (!propertyNames.Contains(error.PropertyName))
                {
                    propertyNames.Add(error.PropertyName);
                }
            }

            if (propertyNames.Count > 0)
            {
                RaiseErrorsChanged(propertyNames);
            }
            return false;
        }


        
        /*************************************
         * Default Command
         * ************************************/
        public ReactiveAsyncCommand DefaultValidatingCommand { get; set; }

        protected IObserver<bool> DefaultCommadCanExecuteObserver { get; set; }

        protected bool DefaultCommandCanExecuteInitialValue { get; set; }

        /// <summary>
        /// Created once and cached. Each subscription stores its observer as
        /// DefaultCommadCanExecuteObserver, replacing any earlier one, and immediately emits
        /// DefaultCommandCanExecuteInitialValue. Later values come only from Validate.
        /// </summary>
        protected IObservable<bool> DefaultCommadCanExecuteObservable
        {
             get
             {
                 return defaultCommadCanExecuteObservable ?? (defaultCommadCanExecuteObservable = Observable.Create<bool>(x =>
                 {
                     DefaultCommadCanExecuteObserver = x;
                     DefaultCommadCanExecuteObserver.OnNext(DefaultCommandCanExecuteInitialValue);
                     // Disposing a subscription does nothing, and the stored observer stays in
                     // place.
                     return () => { };
                 }));
             }
        }

        private IObservable<bool> defaultCommadCanExecuteObservable;


        protected IObserver<bool> DefaultCommandCompletedObserver { get; set; }
        #endregion
        /// <summary>
        /// Until BeginDirtyTracking sets this, Validate returns true without running the validator.
        /// No errors show, and the command keeps its initial can-execute value.
        /// </summary>
        private bool startDirtyTracking = false;

        protected void BeginDirtyTracking()
        {
            startDirtyTracking = true;
        }

        protected bool Validate()
        {
            if (!startDirtyTracking)
            {
                return true;
            }
            IsValid = ValidateInternal(Validator, this);

            // Null until the can-execute observable has been subscribed; before then, results are
            // kept only in IsValid.
            if (DefaultCommadCanExecuteObserver != null)
            {
                DefaultCommadCanExecuteObserver.OnNext(IsValid);
            }

            return IsValid;
        }

        /// <summary>
        /// Validates any object with any validator and updates the shared error lists and
        /// EntityError. It does not check dirty tracking, and it does not touch IsValid or the
        /// command's can-execute stream.
        /// </summary>
        protected bool Validate(IValidator validationScope, object targetObject)
        {
            return ValidateInternal(validationScope, targetObject);
        }

        public IObservable<bool> ExecuteDefaultValidatingCommandObservable(object obj)
        {

            ExecuteDefaultCommand(obj);
            // IsValid is read after ExecuteDefaultCommand runs, so it reflects the last
            // parameterless Validate, including one made inside that override. When it is invalid,
            // the command's AsyncCompletedNotification is signalled right away.
            if (!IsValid)
            {
                DefaultValidatingCommand.AsyncCompletedNotification.OnNext(new System.Reactive.Unit());
            }
            // The returned sequence emits nothing by itself. Values reach subscribers only through
            // DefaultCommandCompletedObserver, which each new subscription replaces.
            return Observable.Create<bool>(x =>
            {
                DefaultCommandCompletedObserver = x;
                return () => { };
            });
        }

        private bool IsValid = true;

        /// <summary>
        /// Override this to do the command's work; the base does nothing.
        /// </summary>
        protected virtual void ExecuteDefaultCommand(object obj) { }

        #endregion
    }
}
