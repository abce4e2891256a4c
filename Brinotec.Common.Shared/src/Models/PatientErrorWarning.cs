/*
 * Carries one error or warning notice: a status defaulting to Warning, an id, a region, a message
 * and ordered key/value parameters. AddParameter stores the value's ToString text and returns the
 * same instance so calls can be chained.
 */
namespace Brinotec.Common.Models
{
	using System.Collections.Generic;

	public class ErrorWarningNotification
	{
		public ErrorWarningNotification()
		{
			Parameters = new List<Param>();
		}

		public ErrorWarningNotification(string notificationId, string region, RecordNotificationStatus status = RecordNotificationStatus.Warning)
		{
			NotificationId = notificationId;
			Status = status;
			Parameters = new List<Param>();
			Region = region;
		}

		public RecordNotificationStatus Status { get; set; }
		public string NotificationId { get; set; }
		public List<Param> Parameters { get; set; }

		/// <summary>
		/// A null parameter throws when ToString is called on it.
		/// </summary>
		public ErrorWarningNotification AddParameter(string key, object parameter)
		{
			Parameters.Add(new Param(key, parameter.ToString()));
			return this;
		}

		public string Message { get; set; }
		public string Region { get; set; }
	}

	public class ReportParam
	{
		public ReportParam() { }

		public ReportParam(string key, string value)
		{
			Key = key;
			Value = value;
		}

		public string Key { get; set; }

		public string Value { get; set; }

	}


}
