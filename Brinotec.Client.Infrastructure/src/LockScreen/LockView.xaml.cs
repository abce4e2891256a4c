/*
 * Code-behind for the lock view. MEF creates a new instance per import and sets the imported
 * LockViewModel as its DataContext.
 */
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Commands;

namespace Brinotec.Client.Infrastructure.LockScreen
{
	[Export("LockView")]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public partial class LockView
	{
		public LockView()
		{
			this.InitializeComponent();
		}

        [Import]
        public LockViewModel ViewModel
        {
            set { DataContext = value; }
        }     
	}
}
