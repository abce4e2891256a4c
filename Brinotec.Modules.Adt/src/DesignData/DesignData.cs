/*
 * Supplies a sample AdtBedGridViewModel that holds one ward group, General Medicine, with room 413
 * and two occupied beds, 413-A and 414-B. Each read of AdtBedGridView builds a fresh object graph.
 * Admission times are taken from the current clock, so both admissions start three days before the
 * read.
 */
using System;
using System.Collections.ObjectModel;
using Brinotec.Modules.Adt.Model;
using Brinotec.Common.Models;
using Brinotec.Modules.Adt.ViewModels;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.DesignData
{
	public class DesignData
	{      
		
		public AdtBedGridViewModel AdtBedGridView
		{	
    	get
    	{			   
        var adtBedGrid = new AdtBedGridViewModel();			   
    	  var admission1 = new CurrentInpatientAdmission() { AdmissionDateTime = DateTime.Now.AddDays(-3), LengthOfStay = 3, Patient = new PatientBanner { DisplayName = "Demo,Patient" }, ShortDiagnosis = "Broken Arm" };
        var admission2 = new CurrentInpatientAdmission() { AdmissionDateTime = DateTime.Now.AddDays(-3), LengthOfStay = 3, Patient = new PatientBanner { DisplayName = "Demo,Patient" }, ShortDiagnosis = "Broken Leg" };
        var bedwrapper1 = new BedWrapper() { Name = "413-A", CurrentlyOutOfService = false, Image = "/Brinotec.Modules.Adt;Component/Resources/Images/OccupiedBedIcon.png", AdmissionData = admission1, DescriptionOfUse = "Description of Use", RoomBedId = 1 };
        var bedwrapper2 = new BedWrapper() { Name = "414-B", CurrentlyOutOfService = false, Image = "/Brinotec.Modules.Adt;Component/Resources/Images/OccupiedBedIcon.png", AdmissionData = admission2, DescriptionOfUse = "Description of Use", RoomBedId = 2 };
        var roomwrapper1 = new RoomWrapper() { Name = "413", Beds = new ObservableCollection<BedWrapper>() { bedwrapper1, bedwrapper2 }, RoomBedId = 1 };
        // The same room instance is added twice, so the group lists two rooms that share one Beds
        // collection and one RoomBedId.
        var groupwrapper1 = new GroupWrapper() { Rooms = new ObservableCollection<RoomWrapper>() { roomwrapper1, roomwrapper1 }, Name = "General Medicine" };
        
        // The group is appended to the view model's existing Wards collection instead of replacing
        // it.
        adtBedGrid.Wards.Add(groupwrapper1);
        
        return adtBedGrid;			   
    	}
   	}
	}
}
