/*
 * Opens popup windows resolved by export name from the composition container and tracks each one
 * by the view model in its DataContext. Callers can then close, hide or reshow them. Every shown
 * window gets mouse-up and key-down handlers that reset the workspace logout timer.
 * CloseChildUseCase closes a window and forgets it. ExitChildUseCase closes it but keeps the
 * mapping, so EnterChildUseCase can show the same window again with new arguments; exitedPopups
 * carries that difference into the Closed handler.
 */
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System;
using Brinotec.Client.Infrastructure.ViewModel;
using Telerik.Windows.Controls;
using Brinotec.Client.Infrastructure.Util;

namespace Brinotec.Client.Infrastructure.Services
{
    [Export]
    public class PopupUseCaseService
    {
        protected MouseButtonEventHandler OnMouseUpHandler;
        
        protected KeyEventHandler OnKeyDownHandler;
        
        /// <summary>
        /// Maps the view model of each open or exited popup to its window; the close, exit and
        /// enter methods all look windows up here.
        /// </summary>
        private readonly Dictionary<PopupViewModel, RadWindow> popups = new Dictionary<PopupViewModel, RadWindow>();

        /// <summary>
        /// Windows closed by ExitChildUseCase whose mapping must survive the Closed event; the
        /// Closed handler from the first OpenChildUseCase overload takes each entry out again.
        /// </summary>
        private readonly HashSet<RadWindow> exitedPopups = new HashSet<RadWindow>();

        public PopupUseCaseService()
        {
            // The same two delegate instances are used by every AddHandler and RemoveHandler call
            // in this class.
            OnMouseUpHandler = OnMouseUp;
            OnKeyDownHandler = OnKeyDown;
        }

        /// <summary>
        /// IoC container that auto discovers
        /// </summary>
        [Import]
        public CompositionContainer Container { get; set; }


        /// <summary>
        /// Handle to workspace service
        /// </summary>
        [Import]
        public IWorkspaceService WorkspaceService { get; set; }

        public bool OpenChildUseCase<T>(string viewName, params object[] args) 
            where T : class
        {
            T view = Container.GetExportedValue<T>(viewName);

            // Opens only when the export is a RadWindow and no tracked window has the same runtime
            // type, so a second request for a popup type that is already open returns false.
            if (view is RadWindow && !popups.Values.Any(x => x.GetType() == view.GetType()))
            {
                PopupViewModel viewModel = (PopupViewModel)(view as RadWindow).DataContext;

                // Registered by view model; the handlers below pass true so they still run for
                // events that child controls have already marked handled.
                popups[viewModel] = view as RadWindow;

                (view as RadWindow).AddHandler(UIElement.MouseLeftButtonUpEvent, OnMouseUpHandler, true);
                (view as RadWindow).AddHandler(UIElement.KeyDownEvent, OnKeyDownHandler, true);
                
                (view as RadWindow).ShowDialog();

                (view as RadWindow).Closed += (sender, e) =>
                {
                    // Remove returns true only when ExitChildUseCase put this window in
                    // exitedPopups, and then the mapping stays for EnterChildUseCase; otherwise
                    // the closed popup is forgotten.
                    if (!exitedPopups.Remove((RadWindow)sender))
                    {
                        popups.Remove(viewModel);
                    }
                };

                // Arguments reach the view model after the window is shown and its Closed handler
                // is attached.
                viewModel.Initialize(args);
            
                return true;
            }

            return false;
        }

        public bool OpenChildUseCase<T>(string viewName, Action useCaseClosed, params object[] args)
          where T : class
        {
            T view = Container.GetExportedValue<T>(viewName);

            // This overload opens any RadWindow export, and its Closed handler only calls
            // useCaseClosed when one is supplied.
            if (view is RadWindow)
            {
                PopupViewModel viewModel = (PopupViewModel)(view as RadWindow).DataContext;

                popups[viewModel] = view as RadWindow;

                (view as RadWindow).AddHandler(UIElement.MouseLeftButtonUpEvent, OnMouseUpHandler, true);
                (view as RadWindow).AddHandler(UIElement.KeyDownEvent, OnKeyDownHandler, true);

                (view as RadWindow).ShowDialog();

                (view as RadWindow).Closed += (sender, e) =>
                {
                    if (useCaseClosed != null)
                    {
                        useCaseClosed();
                    }
                };

                viewModel.Initialize(args);

                return true;
            }

            return false;
        }

        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            WorkspaceService.ResetLogoutTimer();
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            WorkspaceService.ResetLogoutTimer();

            // Keys that SpecialCharacters.IsDbReserved reports are marked handled, so later
            // handlers that skip handled events do not see them; other keys pass on.
            e.Handled = SpecialCharacters.IsDbReserved(e.Key);
        }

        public bool CloseChildUseCase(object popupViewModel)
        {
            PopupViewModel viewModel = (popupViewModel as PopupViewModel);

            if (viewModel == null)
            {
                return false;
            }

            RadWindow window;

            // Returns false for a view model that was never opened here or has already been
            // closed.
            if (popups.TryGetValue(viewModel, out window))
            {
                window.RemoveHandler(UIElement.MouseLeftButtonUpEvent, OnMouseUpHandler);
                window.RemoveHandler(UIElement.KeyDownEvent, OnKeyDownHandler);
                
                window.Close();
                popups.Remove(viewModel);

                return true;
            }

            return false;
        }

        public bool ExitChildUseCase(object popupViewModel)
        {
            PopupViewModel viewModel = (popupViewModel as PopupViewModel);

            if (viewModel == null)
            {
                return false;
            }

            RadWindow window;

            if (popups.TryGetValue(viewModel, out window))
            {
                window.RemoveHandler(UIElement.MouseLeftButtonUpEvent, OnMouseUpHandler);
                window.RemoveHandler(UIElement.KeyDownEvent, OnKeyDownHandler);

                // Added before Close so the Closed handler finds it and keeps the popup
                // registered.
                exitedPopups.Add(window);
                window.Close();

                return true;
            }

            return false;
        }

        public bool EnterChildUseCase(object popupViewModel, params object[] args)
        {
            PopupViewModel viewModel = (popupViewModel as PopupViewModel);

            if (viewModel == null)
            {
                return false;
            }

            RadWindow window;

            if (popups.TryGetValue(viewModel, out window))
            {
                // Reattaches the handlers that ExitChildUseCase removed, before the kept window is
                // shown again.
                window.AddHandler(UIElement.MouseLeftButtonUpEvent, OnMouseUpHandler, true);
                window.AddHandler(UIElement.KeyDownEvent, OnKeyDownHandler, true);

                window.ShowDialog();

                viewModel.Initialize(args);

                return true;
            }

            return false;
        }
    }
}
