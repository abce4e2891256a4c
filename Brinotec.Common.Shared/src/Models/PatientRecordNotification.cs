/*
 * Carries one patient record notice typed with PatientRecordNotificationStatus, defaulting to
 * Warning: both constructors start Parameters as an empty list, and AddParameter appends the value
 * as text and returns the instance for chaining, throwing on a null value.
 */
namespace Brinotec.Common.Models
{
	using System.Collections.Generic;

	public class PatientRecordNotification
	{
		public PatientRecordNotification ()
		{
			Parameters = new List<Param>();
		}

		public PatientRecordNotification ( string notificationId, string region, PatientRecordNotificationStatus status = PatientRecordNotificationStatus.Warning )
		{
			NotificationId = notificationId;
			Status = status;
			Parameters = new List<Param>();
			Region = region;
		}

		public PatientRecordNotificationStatus Status { get; set; }
		public string NotificationId { get; set; }
		public List<Param> Parameters { get; set; }

		public PatientRecordNotification AddParameter(string key, object parameter)
		{
			Parameters.Add( new Param( key, parameter.ToString() ));
			return this;
		}

		public string Message { get; set; }
		public string Region { get; set; }
	}

	/// <summary>
	/// Plain key/value pair whose value is already converted to a string.
	/// </summary>
	public class Param
	{
		public Param() { }

		public Param( string key, string value )
		{
			Key = key;
			Value = value;
		}

		public string Key { get; set; }

		public string Value { get; set; }

	}

}
