// Stand-in for Prime31's Etcetera plugin, Android local notifications: scheduled notifications are
// kept in StandInScheduled (one per request code, as Android keeps one alarm per code) until
// cancelled; nothing is shown.
using System;
using System.Collections.Generic;

public static class EtceteraAndroid
{
	public class StandInNotification
	{
		public DateTime FireTime;
		public string Title;
		public string Subtitle;
		public string TickerText;
		public string ExtraData;
		public int RequestCode;
	}

	public static readonly List<StandInNotification> StandInScheduled = new List<StandInNotification>();

	public static int scheduleNotification(long secondsFromNow, string title, string subtitle, string tickerText, string extraData, int requestCode)
	{
		cancelNotification(requestCode);
		StandInScheduled.Add(new StandInNotification
		{
			FireTime = DateTime.Now.AddSeconds(secondsFromNow),
			Title = title,
			Subtitle = subtitle,
			TickerText = tickerText,
			ExtraData = extraData,
			RequestCode = requestCode
		});
		return requestCode;
	}

	public static void cancelNotification(int requestCode)
	{
		StandInScheduled.RemoveAll(n => n.RequestCode == requestCode);
	}

	public static void cancelAllNotifications()
	{
		StandInScheduled.Clear();
	}
}
