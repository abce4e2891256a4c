/*
 * Supplies a demographics view model filled with one fixed, fictional patient, so views bound to
 * demographics have values to show without a live data source. Dates are set relative to the
 * current day, so the gaps between them and today stay the same whenever the data is read.
 */
using Brinotec.Common.Models;
using Brinotec.Modules.PatientProfile.Models;
using Brinotec.Modules.PatientProfile.ViewModels;
using System;
using System.Collections.Generic;

namespace Brinotec.Modules.PatientProfile.DesignData
{
    /// <summary>
    /// Has no state of its own. Everything comes from its single read-only property.
    /// </summary>
    public class DesignData
    {
        /// <summary>
        /// Each read builds a new view model and a new patient object graph, so no two callers
        /// share or change one instance.
        /// </summary>
        public DemographicsViewModel DemographicsView
        {
            get
            {
                // The birth date is exactly 49 years before today, the internet-access answer is
                // dated two years back, and the community join date is 23 years back. The
                // internet-access record's ID begins with the same patient ID, "2432", as the
                // demographics ID and its Patient field. Reference values carry Id, Code and Name
                // together. The North Carolina state appears four times as separate instances, in
                // the birth state, the address, the community and the emergency contact.
                return new DemographicsViewModel
                {
                    Demographics = new PatientDemographics
                        {
                            ID="2432",
                            Name="DEMO,JANE",
                            SocialSecurityNumber="900000001",
                            SsnVerificationStatus = new SSNVerificationStatus{ Id ="", Code = "", Name = ""},
                            Sex= new Sex{Id="F", Code = "F", Name = "FEMALE"},
                            MaritalStatus= new Models.MaritalStatus{ Id = "8", Code = "S", Name = "SINGLE", },
                            DateOfBirth =DateTime.Today.AddYears(-49),
                            BirthCity= "ANYCITY",
                            BirthState = new Common.Models.State {Id = "34",Code = "NC",Name = "NORTH CAROLINA"},
                            Employer = new Common.Models.Employer { ID = 9806, Name = "FIRST AMERICAN BANK" },
                            EmploymentStatus = new EmploymentStatus{Id ="1",Code = "1", Name = "FULL-TIME" },
                            EligibilityStatus = new PatientEligibility{Id="C", Code = "C", Name = "CHS & DIRECT"},
                            Beneficiary = new Models.Beneficiary {Id = "31", Code = "33", Name = "NON-INDIAN (FEE FOR SERVICE)"},
                            LocationOfHome="TAKE RIGHT TRUN NEAR SOME COMPOUND",
                            InternetAccessQuestion = new InternetAccessQuestion
                            {
                                ID = "2432||3",
                                CanYouAccessTheInternet = true,
                                InternetAccessQuestionDate = DateTime.Today.AddYears(-2),
                                Patient = "2432",
                                InternetAccessMethod = new List<string>{"H", "W"}
                            },
                            SendGenericInformation = true,
                            PreferredReminderMethod = new PreferredReminderMethod{Id = "P", Code = "P", Name = "PHONE"},
                            Address = new Models.Address
                            {
                                StreetLine1 = "P.O.BOX 100",
                                StreetLine2 = "P.O.BOX 100",
                                StreetLine3 = "P.O.BOX 100",
                                City = "ANYCITY",
                                State = new Common.Models.State {Id = "34",Code = "NC",Name = "NORTH CAROLINA"},
                                ZipCode = "28719",
                                EmailAddress = "EMAILADDRESS@MAIL.EXAMPLE",
                                ResidencePhone = "555-555-0100",
                                WorkPhone = "555-555-0101",
                                OtherPhone = "555-0102",
                                CurrentCommunity = new Community{ID = 3110, Name = "BIG COVE", State = new Common.Models.State {Id = "34",Code = "NC",Name = "NORTH CAROLINA"}},
                                CommunityJoiningDate = DateTime.Today.AddYears(-23)
                            },
                            EmergencyContact = new Models.Contact
                            {
                                Name = "DEMO,MARY ANN",
                                StreetAddressLine1 = "P.O.BOX 100",
                                City = "ANYCITY",
                                State = new Common.Models.State {Id = "34",Code = "NC",Name = "NORTH CAROLINA"},
                                ZipCode = "28719",
                                Relationship = new Common.Models.Relationship{Id="2",Code="MTH", Name="MOTHER"},
                                WorkPhone = "555-555-0101",
                                PhoneNumber = "555-0102"
                            }
                        }
                };
            }
        }
    }
}
