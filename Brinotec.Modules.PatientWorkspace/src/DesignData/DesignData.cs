/*
 * Supplies fixed sample view models built around one static PatientBanner, for binding where no
 * services run. The static constructor builds the samples once, and each property getter returns a
 * new view model on every read.
 */
using System.Collections.Generic;
using FluentDateTime;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientWorkspace.ViewModels;

namespace Brinotec.Modules.PatientWorkspace.DesignData
{
	public class DesignData
	{
		private static readonly PatientSearch PatientSearch;
		private static readonly PatientBanner PatientBan;

		public PatientBannerViewModel PatientBanner
		{
			get
			{
				return new PatientBannerViewModel { Patient = PatientBan };
			}
		}

		public PatientWorkspaceViewModel PatientWorkspace
		{
			get
			{
				PatientWorkspaceViewModel vm = new PatientWorkspaceViewModel();
				// The same banner instance is added five times, so the workspace shows five
				// identical tiles.
				vm.PatientTiles.Add(PatientBan);
				vm.PatientTiles.Add(PatientBan);
				vm.PatientTiles.Add(PatientBan);
				vm.PatientTiles.Add(PatientBan);
				vm.PatientTiles.Add(PatientBan);

				return vm;
			} 
		}

		public PatientPanelViewModel PatientPanelView
		{
			get { return new PatientPanelViewModel(); }
		}

		public List<string> PatientPanelViewItems
		{
			get
			{
				return new List<string> { "Profile", "Benefits" };
			}
		}

		static DesignData()
		{
			// Both dates are computed from the current clock when the type is first used, so the
			// sample patient is about 80 years old whenever it is shown.
			PatientSearch = new PatientSearch
			{
				Name = "DR JOHN DOE EDWARD III",
				IsVeteran = true,
				PrintableSsn = "111-111-111",
				SocialSecurityNumber = "XXX-111-111",
				SsnVerificationStatus = "Verified",
				DateOfBirth = 80.Years().Ago(),
				DateOfLastUpdate = 1.Days().Ago(),
				ID = "1",
			};

			PatientBan = new PatientBanner
			{
				Name = "DR JOHN DOE EDWARD III",
				IsVeteran = true,
				PrintableSsn = "111-111-111",
				Sex = new Sex
				{
					Id = "1",
					Name = "Male"
				},
				SocialSecurityNumber = "XXX-111-111",
				SsnVerificationStatus = "Verified",
				DateOfBirth = 80.Years().Ago(),
				DateOfLastUpdate = 1.Days().Ago(),
				EligibilityStatus = new PatientEligibility
				{
					Id = "1",
					Name = "CHS"
				},
				ID = "1",
			}; 
		}

		public DesignData() {}
	}
}
