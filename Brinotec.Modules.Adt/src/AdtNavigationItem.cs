/*
 * Supplies the ADT module's fixed navigation entry: its name, target view "AdtView", sort position
 * 5, icon and two hub names listed under SignalRHubs. It always reports itself visible and ignores
 * shortcut keys.
 */
#region

using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Brinotec.Client.Infrastructure;

#endregion

namespace Brinotec.Modules.Adt
{
    public class AdtNavigationItem : IModuleNavigationItem
    {
        #region Constants

        public const string ModuleName = "ADT";

        #endregion

        #region Public Properties

        public string Name
        {
            get { return ModuleName; }
        }

        public string NavigationView
        {
            get { return "AdtView"; }
        }

        public int SortOrder
        {
            get { return 5; }
        }

        public Image Image
        {
            get
            {
                // Each get builds a new Image and bitmap, so callers never share one control; the
                // relative URI points into the Brinotec.Layout assembly's Resources folder.
                var image = new Image
                                {
                                    Source =
                                        new BitmapImage(
                                        new System.Uri("/Brinotec.Layout;Component/Resources/blog.png",
                                            System.UriKind.Relative))
                                };
                return image;
            }
        }

        public List<string> SignalRHubs
        {
            // A fresh list is returned on every get, so changes a caller makes to it do not reach
            // later callers.
            get { return new List<string>
            {
                "InpatientAdmissionsHub",
                "WardConfigurationHub"
            };}
        }

        /// <summary>
        /// Empty body: key events passed here have no effect.
        /// </summary>
        public void HandleShortcutKeys(KeyEventArgs args)
        {
        }

        public bool IsVisible
        {
            get { return true; }
        }

        #endregion
    }
}
