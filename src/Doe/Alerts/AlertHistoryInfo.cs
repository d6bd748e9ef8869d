/*
 * Holds read-only alert history for display in a property grid: the last occurrence and last
 * response times as text, and the occurrence count as a string. The constructor turns the integer
 * date/time pairs into text. ResetNumberOfOccurrences marks the count as reset and replaces it
 * with zero plus the reset time.
 */
using System;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Doe.Alerts
{
	/// <summary>
	/// Implements history properties of DB object: Alert
	/// </summary>
	public sealed class AlertHistoryInfo : BaseGlobalizedObject
	{
		private string _dateOfLastAlertOccurrence;
		private string _dateOfLastAlertResponse;
		private string _numberOfOccurrence;
		private bool _isNumberOfOccurrenceReset;

		public AlertHistoryInfo(int occurDate, int occurTime, int respDate, int respTime, int occurCount)
		{
			// Either part being zero counts as no occurrence, so only a pair with both parts
			// non-zero is converted to a date.
			if (occurDate == 0 || occurTime == 0)
			{
				_dateOfLastAlertOccurrence = "Never occurred";
			}
			else
			{
				_dateOfLastAlertOccurrence =
					DateTimeFormat.IntDateTimeToDateTime(occurDate, occurTime).ToString();
			}
			
			if (respDate == 0 || respTime == 0)
			{
				_dateOfLastAlertResponse = "Never responded";
			}
			else
			{
				_dateOfLastAlertResponse =
					DateTimeFormat.IntDateTimeToDateTime(respDate, respTime).ToString();
			}

			_numberOfOccurrence = occurCount.ToString();

			DefaultVisible = true;
			DefaultEditable = false;
		}

		[GlobalizedName("Day of last alert"), PropertyOrder(10)]
		public string DateOfLastAlertOccurrence
		{
			get { return _dateOfLastAlertOccurrence; }
		}

		[GlobalizedName("Day of last response"), PropertyOrder(20)]
		public string DateOfLastAlertResponse
		{
			get { return _dateOfLastAlertResponse; }
		}

		[GlobalizedName("Number of occurrences"), PropertyOrder(30)]
		public string NumberOfOccurrences
		{
			get { return _numberOfOccurrence; }
			set
			{
				_numberOfOccurrence = value;
				// Only this setter raises the update notification; the two date fields never
				// change after construction.
				OnPropertiesUpdated(this, null);
			}
		}

		[System.ComponentModel.Browsable(false)]
		public bool IsNumberOfOccurrenceReset
		{
			get 
			{ 
				return _isNumberOfOccurrenceReset; 
			}
			set
			{
				if (value != _isNumberOfOccurrenceReset)
				{
					_isNumberOfOccurrenceReset = value;
				}
			}
		}

		public void ResetNumberOfOccurrences()
		{
			IsNumberOfOccurrenceReset = true;
			// For example, a reset shows as "0 (" followed by DateTime.Now in the current
			// culture's default format and then ")".
			NumberOfOccurrences = string.Format("0 ({0})", DateTime.Now);
		}
	}
}
