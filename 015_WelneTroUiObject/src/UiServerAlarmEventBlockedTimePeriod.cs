/*
 * Value type holding the begin and stop DateTime of one time period.
 */
using System;

namespace WelneTro.UiObject
{
	public struct UiServerAlarmEventBlockedTimePeriod
	{
		public DateTime m_dtBegin;
		public DateTime m_dtStop;
	}

}
