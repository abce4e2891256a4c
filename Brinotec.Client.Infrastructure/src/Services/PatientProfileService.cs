/*
 * Keeps patient profiles in memory by patient id and fetches missing ones through the data query
 * service. A cache hit returns the profile at once; a miss or a forced refresh returns null, and
 * the profile arrives later through the callback, which also stores it. PatientClosing drops the
 * entry, so the next request fetches again.
 */
using System;
using System.ComponentModel.Composition;
using System.Collections.Generic;
using System.Net.Http;
using System.Xml.Linq;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Client.Infrastructure.Services
{
    /// <summary>
    /// Shared creation means one instance, and so one dictionary, serves every importer.
    /// </summary>
    [Export(typeof(IPatientProfileService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class PatientProfileService : IPatientProfileService
    {
        private readonly Dictionary<string, PatientsProfile> patientProfileDictionary = new Dictionary<string, PatientsProfile>();

        [Import]
        public IDataQueryService DataQueryService { get; set; }

        public PatientsProfile GetPatientsProfile(string patientId, bool forceRefresh, Action<PatientsProfile> callback)
        {
            if (patientProfileDictionary.ContainsKey(patientId) && !forceRefresh)
            {
                return patientProfileDictionary[patientId];
            }

            this.DataQueryService.GetDataItem<PatientsProfile>("PatientProfile", patientId, true, 5).Subscribe(x =>
            {
                patientProfileDictionary[patientId] = x;

                callback(x);
            });

            return null;
        }

        public void PatientClosing(string patientId)
        {
            if(patientProfileDictionary.ContainsKey(patientId))
            {
                patientProfileDictionary.Remove(patientId);
            }
        }
    }
}
