/*
 * Popup view model that reports FluentValidation results through INotifyDataErrorInfo and gates a
 * default command on whether the model is valid. Validate runs the Validator against this instance
 * and rebuilds the per-property error lists in ValidationErrors. It then raises ErrorsChanged for
 * every property whose errors appeared or disappeared, and pushes the result into the observable
 * that drives DefaultValidatingCommand's can-execute state. Until BeginDirtyTracking has been
 * called, validation is skipped and returns true; that call also starts marking the model dirty on
 * property changes. UI-facing notifications and EntityError updates go through the dispatcher.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;
using FluentValidation;
using FluentValidation.Results;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Brinotec.Client.Infrastructure.ReactiveUI;
using Microsoft.Practices.Prism.Regions;
using System.Reactive;

namespace Brinotec.Client.Infrastructure.ViewModel
{
    public class PopupValidatingViewModel : PopupViewModel, INotifyDataErrorInfo
    {
        /// <summary>
        /// Property name a validator uses for an error that belongs to the whole entity; such
        /// errors are also copied into EntityError.
        /// </summary>
        public string EntityErrorIdentifier = "EntityError";
        private bool setDefaultFocus;
        private int minPrefixLength;
        private int minPopulateDelay;

        public PopupValidatingViewModel()
        {
            ValidationErrors = new Dictionary<string, List<string>>();

            // Read when the can-execute observable is first subscribed, so changing it later has
            // no effect on an existing subscription.
            DefaultCommandCanExecuteInitialValue = true;

            // The command's can-execute state comes from DefaultCommadCanExecuteObservable, whose
            // observer Validate feeds; executing the command calls
            // ExecuteDefaultValidatingCommandObservable.
            DefaultValidatingCommand = new ReactiveAsyncCommand(DefaultCommadCanExecuteObservable);
            DefaultValidatingCommand.RegisterAsyncObservable<bool>(ExecuteDefaultValidatingCommandObservable);

            ErrorNotificationRequest = new InteractionRequest<Confirmation>();
            ConfirmationRequest = new InteractionRequest<Confirmation>();


            CancelCommand = new DelegateCommand(ExecuteCancelCommand, CanExecuteCancelCommand);


            // These defaults are set through the properties, so change notifications are raised
            // for them too.
            MinPopulateDelay = 300;
            MinPrefixLength = 2;
        }

        #region Message

        public InteractionRequest<Confirmation> ErrorNotificationRequest { get; set; }

        public InteractionRequest<Confirmation> ConfirmationRequest { get; set; }

        protected virtual Confirmation ConfirmationItem
        {
            // A new Confirmation is built on each read, so a caller that sets Confirmed changes
            // only its own copy.
            get { return new Confirmation { Title = "Unsaved Changes", Content = "You are closing a screen that has unsaved changes." }; }
        }

        #endregion Message


        public ICommand CancelCommand { get; set; }


        public bool SetDefaultFocus
        {
            get { return setDefaultFocus; }
            set
            {
                setDefaultFocus = value;
                RaisePropertyChanged(() => SetDefaultFocus);
            }
        }

        public int MinPrefixLength
        {
            get { return minPrefixLength; }
            set
            {
                minPrefixLength = value;
                RaisePropertyChanged(() => MinPrefixLength);
            }
        }


        public int MinPopulateDelay
        {
            get { return minPopulateDelay; }
            set
            {
                minPopulateDelay = value;
                RaisePropertyChanged(() => MinPopulateDelay);
            }
        }

        #region Utility methods

        protected virtual void RaiseErrorNotification(string title, string content, Action<Confirmation> confirmationCallback = null)
        {
            Confirmation notification = new Confirmation
                {
                    Title = title,
                    Content = (string.IsNullOrEmpty(content)) ? "Error!" : content,
                };

            if (confirmationCallback == null)
            {
                ErrorNotificationRequest.Raise(notification);
            }
            else
            {
                ErrorNotificationRequest.Raise(notification, confirmationCallback);
            }
        }

        protected virtual bool CanExecuteCancelCommand()
        {
            return true;
        }

        protected virtual void ExecuteCancelCommand()
        {
        }

        #endregion Utility methods

        #region Validation methods

        protected Dictionary<string, List<string>> ValidationErrors { get; set; }

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public IEnumerable GetErrors(string propertyName)
        {
            // A null or empty name gets null rather than an empty list.
            if (string.IsNullOrEmpty(propertyName))
            {
                return null;
            }
            // Asking for an unknown property adds an empty list for it. The returned value is
            // therefore never null, and later errors for that property go into the same list.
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

        public bool HasErrors
        {
            // True when any property has at least one message; keys left with empty lists by
            // ClearAllErrors do not count.
            get { return ValidationErrors.Where(c => c.Value.Count > 0).Count() > 0; }
        }

        private void RemovePropertyError(string propertyName, string error)
        {
            // ErrorsChanged is raised only when the message was actually present for that
            // property.
            if (ValidationErrors.ContainsKey(propertyName) && ValidationErrors[propertyName].Contains(error))
            {
                ValidationErrors[propertyName].Remove(error);
                RaiseErrorsChanged(propertyName);
            }
        }

        #region No-Redraw version

        /// <summary>
        /// Empties each list but keeps the keys and raises nothing; returns true if any list had
        /// messages. ValidateInternal raises the needed ErrorsChanged events itself afterwards.
        /// </summary>
        private bool ClearAllErrors()
        {
            var propertyNames = ValidationErrors.Select(x => x.Key);
            bool result = false;
            foreach (var propertyName in propertyNames)
            {
                var errors = ValidationErrors[propertyName];
                if (errors.Count > 0)
                {
                    result = true;
                    errors.Clear();
                }
            }
            return result;
        }
        #endregion No-Redraw version

        protected void RaiseErrorsChanged(string propertyName)
        {
            // The null check happens now, but the handlers are invoked later on the dispatcher
            // thread.
            if (ErrorsChanged != null)
                Deployment.Current.Dispatcher.BeginInvoke(new Action(() => ErrorsChanged(this, new DataErrorsChangedEventArgs(propertyName))));
        }

        protected void RaiseErrorsChanged(List<string> propertyNames)
        {
            if (ErrorsChanged != null)
                Deployment.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        foreach(string propertyName in propertyNames)
                        ErrorsChanged(this, new DataErrorsChangedEventArgs(propertyName));
                    }
                ));
        }

        protected virtual IValidator Validator { get; set; }

        private bool ValidateInternal(IValidator validator, object targetObject)
        {
            // Throws ArgumentNullException when no validator was set, which includes calling
            // Validate before Validator is assigned.
            if (validator == null) throw new ArgumentNullException("validator");

            ValidationResult result = validator.Validate(targetObject);

            // Clears EntityError on the dispatcher when it is set but the new result has no
            // entity-level failure.
            if (EntityError != null && result.Errors.FirstOrDefault(err => err.PropertyName == EntityErrorIdentifier) == null)
            {
                Deployment.Current.Dispatcher.BeginInvoke(new Action(() => { EntityError = null; }));
            }

            // Make a list of all properties that currently have an error message
            List<string> oldErrorPropertyNames = new List<string>();
            foreach (KeyValuePair<string, List<string>> kvp in ValidationErrors)
            {
                if (!oldErrorPropertyNames.Contains(kvp.Key) && kvp.Value != null && kvp.Value.Count > 0)
                {
                    oldErrorPropertyNames.Add(kvp.Key);
                }
            }

            // Must run after the old names are collected and before new failures are added, since
            // both steps read and write the same lists.
            ClearAllErrors();

            if (result.IsValid)
            {
                // Example: if Name had an error and validation now passes, Name is in this list
                // and gets ErrorsChanged, so the UI removes its error display.
                if (oldErrorPropertyNames.Count > 0)
                {
                    RaiseErrorsChanged(oldErrorPropertyNames);
                }
                return true;
            }

            // Each failure is appended under its property name. An entity-level failure goes both
            // into EntityError and into the list keyed by EntityErrorIdentifier.
            foreach (ValidationFailure error in result.Errors)
            {
                Deployment.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (error.PropertyName == EntityErrorIdentifier)
                        EntityError = error.ErrorMessage;
                }));

                CheckErrorCollectionForProperty(error.PropertyName);

                ValidationErrors[error.PropertyName].Add(error.ErrorMessage);
                if (!oldErrorPropertyNames.Contains(error.PropertyName))
                {
                    oldErrorPropertyNames.Add(error.PropertyName);
                }
            }

            // Example: Name previously failed and now only Code fails. The list holds Name and
            // Code, so Name's cleared state and Code's new error are both announced.
            if (oldErrorPropertyNames.Count > 0)
            {
                RaiseErrorsChanged(oldErrorPropertyNames);
            }

            return false;
        }

        #endregion Validation methods

        #region DefaultValidatingCommand

        public ReactiveAsyncCommand DefaultValidatingCommand { get; set; }

        protected IObserver<bool> DefaultCommadCanExecuteObserver { get; set; }

        protected bool DefaultCommandCanExecuteInitialValue { get; set; }

        private IObservable<bool> defaultCommadCanExecuteObservable;

        protected IObservable<bool> DefaultCommadCanExecuteObservable
        {
            get
            {
                // Built lazily. Each subscription replaces DefaultCommadCanExecuteObserver and
                // immediately receives DefaultCommandCanExecuteInitialValue, so Validate feeds
                // only the most recent subscriber.
                if (defaultCommadCanExecuteObservable == null)
                {
                    defaultCommadCanExecuteObservable = Observable.Create<bool>(
                        (x) =>
                        {
                            DefaultCommadCanExecuteObserver = x;
                            DefaultCommadCanExecuteObserver.OnNext(DefaultCommandCanExecuteInitialValue);

                            return () => { };
                        });
                }
                return defaultCommadCanExecuteObservable;
            }
        }

        /// <summary>
        /// Runs ExecuteDefaultCommand synchronously, then returns an observable that never
        /// completes by itself. It stores the subscriber in DefaultCommandCompletedObserver so a
        /// subclass can report the result later.
        /// </summary>
        public IObservable<bool> ExecuteDefaultValidatingCommandObservable(object obj)
        {
            ExecuteDefaultCommand(obj);

            //notify observers of change
            if (!IsValid)
            {
                // IsValid holds the value from the last Validate call and starts true. When it is
                // false, the command's completion is signalled at once.
                DefaultValidatingCommand.AsyncCompletedNotification.OnNext(new Unit());
            }

            return Observable.Create<bool>(
                    (x) =>
                    {
                        // cache the observer so we can dispatch data requests later
                        DefaultCommandCompletedObserver = x;

                        return () => { };
                    });
        }

        protected IObserver<bool> DefaultCommandCompletedObserver { get; set; }

        private bool isDirty;

        protected bool IsDirty
        {
            get { return isDirty; }
            set
            {
                if (isDirty == value)
                    return;
                this.isDirty = value;
                this.RaisePropertyChanged(() => this.IsDirty);
            }
        }

        private bool startDirtyTracking;

        /// <summary>
        /// Until this runs, Validate returns true without validating and no property change marks
        /// the model dirty.
        /// </summary>
        protected void BeginDirtyTracking()
        {
            this.startDirtyTracking = true;
            this.PropertyChanged += new PropertyChangedEventHandler(this.OnPropertyChanged);
        }

        protected virtual void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Excluding IsDirty stops the flag's own notification from re-triggering this handler;
            // the other excluded names are focus and busy state, which do not count as edits.
            if (args.PropertyName != "IsDirty" && args.PropertyName != "IsBusy" && args.PropertyName != "SetDefaultFocus" && args.PropertyName != "SetSecondaryFocus")
                this.IsDirty = true;
        }

        private string _entityError;

        public string EntityError
        {
            get { return _entityError; }
            set
            {
                _entityError = value;
                this.RaisePropertyChanged(() => this.EntityError);
            }
        }

        bool IsValid = true;

        protected bool Validate()
        {
            // Before dirty tracking starts, IsValid and the command's can-execute state stay as
            // they were.
            if (!startDirtyTracking)
                return true;
            IsValid = ValidateInternal(Validator, this);

            // The observer exists only once the command has subscribed to the can-execute
            // observable.
            if (DefaultCommadCanExecuteObserver != null)
                DefaultCommadCanExecuteObserver.OnNext(IsValid);

            return IsValid;
        }

        /// <summary>
        /// Checks any object with the given validator. Unlike the parameterless overload, it
        /// ignores dirty tracking and does not update IsValid or the command, though it still
        /// replaces ValidationErrors.
        /// </summary>
        protected bool Validate(IValidator validationScope, object targetObject)
        {
            return ValidateInternal(validationScope, targetObject);
        }

        virtual protected void ExecuteDefaultCommand(object obj)
        {
        }

        #endregion DefaultValidatingCommand
    }
}
