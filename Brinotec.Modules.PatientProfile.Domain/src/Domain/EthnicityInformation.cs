/*
 * Stores a patient's ethnicity and how it was collected as a string-keyed aggregate root that
 * references a Patient; it has only settable virtual properties and no behaviour.
 */
using Brinotec.Infrastructure.Domain;
using Brinotec.Modules.PatientProfile.Services;

using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Domain.Domain
{
    public class EthnicityInformation : AggregateRoot<string>
    {   
        
            public virtual Brinotec.Modules.PatientProfile.Models.Ethnicity Ethnicity {
                get;
                set;
            }
        
            /// <summary>
            /// The type is shared with race data, so only the property name marks this value as
            /// ethnicity-specific.
            /// </summary>
            public virtual Brinotec.Modules.PatientProfile.Models.RaceAndEthnicityCollectionMethod EthnicityCollectionMethod {
                get;
                set;
            }

            public virtual Patient Patient {
                get;
                set;
            }
    }
}
