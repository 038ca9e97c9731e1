/*
 * Describes a recurring schedule and works out when it fires next. The monthly constructor stores
 * a MonthlyTriggerData, the start time and a repeat count, then calls UpdateNextTime to set
 * OcurrsWhen. UpdateNextTime walks the months-and-days lists against the current clock, turns each
 * entry into a date through ComputeNextTimeMonthly, and lowers RemainingTimes when it runs. Only
 * the Monthly recurrence in months-and-days mode is computed here; in any other case OcurrsWhen is
 * left as it was.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telranix.AddressBook.CommonUtil;

namespace Telranix.AddressBook.DataLayer.BusinessObject
	{
	[Serializable()]
	public class Trigger
		{
		/// <summary>
		/// Holds the monthly pattern; UpdateNextTime reads only the Months and DaysOfMonth pair,
		/// and only when IsMonthsDays is set.
		/// </summary>
		[Serializable()]
		public class MonthlyTriggerData
			{
			private bool _isMonthsDays	= false;
			private bool _isWeeksDays	= false;

			public bool	IsMonthsDays { get { return _isMonthsDays; } set { _isMonthsDays = value; } }
			public bool IsWeeksDays { get { return _isWeeksDays; } set { _isWeeksDays = value; } }
			
			#region MonthsDays
			/// <summary>
			/// Months and DaysOfMonth are read as parallel lists: entry i gives a month number and
			/// a day, which is either a number or "last".
			/// </summary>
			private List<int> _months = new List<int>();
			private List<string> _daysOfMonth = new List<string>();
			public List<int> Months { get { return _months; } set { _months = value; } }
			public List<string>  DaysOfMonth { get { return _daysOfMonth; } set { _daysOfMonth = value; } }
			#endregion

			#region WeeksDays
			private List<string> _weeksOfMonth = new List<string>();
			private List<string> _daysOfWeek = new List<string>();
			public List<string> WeeksOfMonth { get { return _weeksOfMonth; } set { _weeksOfMonth = value; } }
			public List<string> DaysOfWeek { get { return _daysOfWeek; } set { _daysOfWeek = value; } }
			#endregion
			}

		public enum RecursEnum
			{
			onlyOnce	= 0,
			Daily		= 1,
			Weekly		= 2,
			Monthly		= 3
			}

		#region DataMembers
		RecursEnum	_recurs				= RecursEnum.onlyOnce ;
		/// <summary>
		/// -1 marks an unlimited count, which is never decremented.
		/// </summary>
		int			_remainingTimes		= 0 ;
		DateTime	_startTime			;
		DateTime?	_startDateTime		; // null means no start
		DateTime?	_endDateTime		; // null means no end
		DateTime?	_occursWhen			; // next occurrence if exists;null means no other occurrence
		MonthlyTriggerData _monthlyData	= null;
		#endregion

		private Trigger()
			{
			}


		public Trigger( MonthlyTriggerData monthlyData, DateTime startTime, int repeatTimes, bool includeToday )
			{
			StartDateTime	= null ;
			EndDateTime		= null ;
			MonthlyData		= monthlyData;
			Recurs			= RecursEnum.Monthly ;
			ErrorAssert.IsTrue( repeatTimes > 0 || repeatTimes == -1, "repeatTimes > 0 || repeatTimes == -1" );
			RemainingTimes	= repeatTimes;
			StartTime		= startTime;
			// UpdateNextTime lowers a finite count by one, so the increment below restores it: for
			// repeatTimes 3 the count goes 3, then 2, then back to 3.
			UpdateNextTime( includeToday ); 
			if( RemainingTimes != -1 )
				RemainingTimes ++;
			}

		#region Properties
		public RecursEnum Recurs { get { return _recurs; } set { _recurs = value; } }
		public int RemainingTimes { get { return _remainingTimes; } set { _remainingTimes = value; } }
		public DateTime StartTime { get { return _startTime; } set { _startTime = value; } }
		public DateTime? StartDateTime { get { return _startDateTime; } set { _startDateTime = value; } }
		public DateTime? EndDateTime { get { return _endDateTime; } set { _endDateTime = value; } }
		public DateTime? OcurrsWhen { get { return _occursWhen; } set { _occursWhen = value; } }
		public MonthlyTriggerData MonthlyData { get { return _monthlyData; } set { _monthlyData = value; } }
		#endregion


		private DateTime ComputeNextTimeMonthly( int year, int month, string sday )
			{
			int day;
			
			// "last" matches in any letter case and gives the month's final day. A number past the
			// month's end is clamped, so "31" in February 2023 gives the 28th. Hours, minutes and
			// seconds come from StartTime.
			if( sday.ToLower() == "last" )
				day = DateTime.DaysInMonth( year, month );
			else
				{
				day = int.Parse( sday );
				if( day > DateTime.DaysInMonth( year, month ) )
					{
					day = DateTime.DaysInMonth( year, month );
					}
				}
			
			return new DateTime( year, month, day, StartTime.Hour, StartTime.Minute, StartTime.Second ) ;
			}

		/// <summary>
		/// Called after an occurrence; without includeToday, only a date strictly later than now is
		/// accepted.
		/// </summary>
		public void UpdateNextTime() 
			{
			UpdateNextTime( false );
			}

		private void UpdateNextTime( Boolean includeToday )
			{
			if( Recurs == RecursEnum.Monthly && MonthlyData.IsMonthsDays )
				{
				int i = 0;
				// Takes the first entry later than now, so entries should be in calendar order.
				// With includeToday, an entry that fell earlier today also counts.
				for( ; i < MonthlyData.Months.Count; i ++ )
					{
					DateTime date = ComputeNextTimeMonthly( DateTime.Now.Year, MonthlyData.Months[i], MonthlyData.DaysOfMonth[i] );
					if( DateTime.Now < date )
						{
						OcurrsWhen = date;
						break;
						}
					else if( includeToday )
						{
						if( DateTime.Now.Date == date.Date )
							{
							OcurrsWhen = date;
							break;
							}
						}
					}
				// did not find, so must be in next year
				if( i == MonthlyData.Months.Count )
					{
					// Falls back to the first entry one year ahead, so Months must not be empty.
					OcurrsWhen = ComputeNextTimeMonthly( DateTime.Now.Year + 1, MonthlyData.Months[0], MonthlyData.DaysOfMonth[0] );
					}
				// The count drops on every call, including the one made in the constructor.
				if( RemainingTimes != -1 )
					RemainingTimes --;
				}
			}
		}
	}
