/*
 * Keeps the checkbox groups of a questionnaire view consistent, while the injected
 * MspQuestionaireViewModel serves as DataContext. The Age and Disability boxes exclude each other.
 * In groups P4 and P5, checking Self and Spouse together implies Both, Both implies Self and
 * Spouse, and No clears the rest. In group P6, No clears Self, Spouse and FM, and checking any of
 * those turns a checked No indeterminate. The handlers only set IsChecked on other boxes and do
 * not call the view model.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Brinotec.Modules.PatientInsurance.ViewModels;

namespace Brinotec.Modules.PatientInsurance.Views
{
    [Export("MspQuestionaireView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class MspQuestionaireView
    {
        public MspQuestionaireView()
        {
            InitializeComponent();
        }

        [Import]
        public MspQuestionaireViewModel ViewModel
        {
            // MEF sets this after the constructor has run, so bindings see no DataContext until
            // the import is satisfied.
            set { DataContext = value; }
        }

        private void AgeCheckBoxChecked(object sender, RoutedEventArgs e)
        {
            // A checked Disability box is moved to indeterminate (null), not false. An unchecked
            // or already indeterminate box is left alone.
            if (DisabilityCb.IsChecked != null)
            {
                if ((bool) DisabilityCb.IsChecked)
                {
                    DisabilityCb.IsChecked = null;
                }
            }
        }

        private void DisabilityCheckBoxChecked(object sender, RoutedEventArgs e)
        {
            // Mirrors AgeCheckBoxChecked: a checked Age box becomes indeterminate once Disability
            // is checked.
            if (AgeCb.IsChecked != null)
            {
                if ((bool) AgeCb.IsChecked)
                {
                    AgeCb.IsChecked = null;
                }
            }
        }

        private void P4GhpBothCheckBoxChecked(object sender, RoutedEventArgs e)
        {
            // Checking Both forces Self and Spouse on and No off, so the group reads as covering
            // both people.
            P4GhpSelfCb.IsChecked = true;
            P4GhpSpouseCb.IsChecked = true;
            P4GhpNoCb.IsChecked = false;
        }

        private void P4GhpNoCheckBoxChecked(object sender, RoutedEventArgs e)
        {
            // No clears every other box in the group, Both included.
            P4GhpSelfCb.IsChecked = false;
            P4GhpSpouseCb.IsChecked = false;
            P4GhpBothCb.IsChecked = false;
        }

        private void P4GhpBothCheckBoxUnChecked(object sender, RoutedEventArgs e)
        {
            // Unchecking Both clears Self and Spouse, and leaves No unchanged.
            P4GhpSelfCb.IsChecked = false;
            P4GhpSpouseCb.IsChecked = false;
        }

        private void P4GhpSelfCheckBoxChecked(object sender, RoutedEventArgs e)
        {
            // A null (indeterminate) Spouse counts as not checked. Example: with Spouse true,
            // checking Self sets Both true and No false.
            if (P4GhpSpouseCb.IsChecked.HasValue)
            {
                if (P4GhpSpouseCb.IsChecked.Value)
                {
                    P4GhpBothCb.IsChecked = true;
                }
            }
            P4GhpNoCb.IsChecked = false;
        }

        private void P4GhpSelfCheckBoxUnChecked(object sender, RoutedEventArgs e)
        {
            if (P4GhpSpouseCb.IsChecked.HasValue)
            {
                if (P4GhpSpouseCb.IsChecked.Value)
                {
                    // The Unchecked handler of Both is detached while Both is cleared, because
                    // that handler would also clear Spouse. Example: Self, Spouse and Both are
                    // checked, and the user unchecks Self; Both clears and Spouse stays checked.
                    // The handler is reattached so that unchecking Both directly still clears both
                    // boxes.
                    P4GhpBothCb.Unchecked -= new RoutedEventHandler(P4GhpBothCheckBoxUnChecked);
                    P4GhpBothCb.IsChecked = false;
                    P4GhpBothCb.Unchecked += new RoutedEventHandler(P4GhpBothCheckBoxUnChecked);
                }
            }
        }

        private void P4GhpSpouseCheckBoxChecked(object sender, RoutedEventArgs e)
        {
            // Same rule as for Self: if Self is already true, checking Spouse sets Both. No is
            // cleared either way.
            if (P4GhpSelfCb.IsChecked.HasValue)
            {
                if (P4GhpSelfCb.IsChecked.Value)
                {
                    P4GhpBothCb.IsChecked = true;
                }
            }
            P4GhpNoCb.IsChecked = false;
        }

        private void P4GhpSpouseCheckBoxUnChecked(object sender, RoutedEventArgs e)
        {
            if (P4GhpSelfCb.IsChecked.HasValue)
            {
                if (P4GhpSelfCb.IsChecked.Value)
                {
                    // Detached for the same reason as in P4GhpSelfCheckBoxUnChecked, so that Self
                    // stays checked.
                    P4GhpBothCb.Unchecked -= new RoutedEventHandler(P4GhpBothCheckBoxUnChecked);
                    P4GhpBothCb.IsChecked = false;
                    P4GhpBothCb.Unchecked += new RoutedEventHandler(P4GhpBothCheckBoxUnChecked);
                }
            }
        }

        /// <summary>
        /// The P5 handlers repeat the P4 rules on the P5 boxes, so a change to one group's rules
        /// has to be copied to the other by hand.
        /// </summary>
        private void P5GhpBothCheckBoxChecked(object sender, RoutedEventArgs e)
        {
            P5GhpSelfCb.IsChecked = true;
            P5GhpSpouseCb.IsChecked = true;
            P5GhpNoCb.IsChecked = false;
        }

        private void P5GhpNoCheckBoxChecked(object sender, RoutedEventArgs e)
        {
            P5GhpSelfCb.IsChecked = false;
            P5GhpSpouseCb.IsChecked = false;
            P5GhpBothCb.IsChecked = false;
        }

        private void P5GhpBothCheckBoxUnChecked(object sender, RoutedEventArgs e)
        {
            P5GhpSelfCb.IsChecked = false;
            P5GhpSpouseCb.IsChecked = false;
        }

        private void P5GhpSelfCheckBoxChecked(object sender, RoutedEventArgs e)
        {
            if (P5GhpSpouseCb.IsChecked.HasValue)
            {
                if (P5GhpSpouseCb.IsChecked.Value)
                {
                    P5GhpBothCb.IsChecked = true;
                }
            }
            P5GhpNoCb.IsChecked = false;
        }

        private void P5GhpSelfCheckBoxUnChecked(object sender, RoutedEventArgs e)
        {
            if (P5GhpSpouseCb.IsChecked.HasValue)
            {
                if (P5GhpSpouseCb.IsChecked.Value)
                {
                    // Handler detached so that clearing Both does not also clear Spouse.
                    P5GhpBothCb.Unchecked -= new RoutedEventHandler(P5GhpBothCheckBoxUnChecked);
                    P5GhpBothCb.IsChecked = false;
                    P5GhpBothCb.Unchecked += new RoutedEventHandler(P5GhpBothCheckBoxUnChecked);
                }
            }
        }

        private void P5GhpSpouseCheckBoxChecked(object sender, RoutedEventArgs e)
        {
            if (P5GhpSelfCb.IsChecked.HasValue)
            {
                if (P5GhpSelfCb.IsChecked.Value)
                {
                    P5GhpBothCb.IsChecked = true;
                }
            }
            P5GhpNoCb.IsChecked = false;
        }

        private void P5GhpSpouseCheckBoxUnChecked(object sender, RoutedEventArgs e)
        {
            if (P5GhpSelfCb.IsChecked.HasValue)
            {
                if (P5GhpSelfCb.IsChecked.Value)
                {
                    // Handler detached so that clearing Both does not also clear Self.
                    P5GhpBothCb.Unchecked -= new RoutedEventHandler(P5GhpBothCheckBoxUnChecked);
                    P5GhpBothCb.IsChecked = false;
                    P5GhpBothCb.Unchecked += new RoutedEventHandler(P5GhpBothCheckBoxUnChecked);
                }
            }
        }

        private void P6GhpNoCheckBoxChecked(object sender, RoutedEventArgs e)
        {
            // No sets Self, Spouse and FM to false. P6 has no Both box.
            P6GhpSelfCb.IsChecked = false;
            P6GhpSpouseCb.IsChecked = false;
            P6GhpFMCb.IsChecked = false;
        }

        private void P6GhpSelfCheckBoxChecked(object sender, RoutedEventArgs e)
        {
            // A checked No goes to indeterminate (null), not false, when Self is checked. The
            // Spouse and FM handlers do the same.
            if (P6GhpNoCb.IsChecked != null)
            {
                if ((bool) P6GhpNoCb.IsChecked)
                {
                    P6GhpNoCb.IsChecked = null;
                }
            }
        }

        private void P6GhpSpouseCheckBoxChecked(object sender, RoutedEventArgs e)
        {
            if (P6GhpNoCb.IsChecked != null)
            {
                if ((bool)P6GhpNoCb.IsChecked)
                {
                    P6GhpNoCb.IsChecked = null;
                }
            }
        }

        private void P6GhpFmCheckBoxChecked(object sender, RoutedEventArgs e)
        {
            if (P6GhpNoCb.IsChecked != null)
            {
                if ((bool)P6GhpNoCb.IsChecked)
                {
                    P6GhpNoCb.IsChecked = null;
                }
            }
        }
    }
}
