using System;
using Neutron.Utils;

namespace Neutron.OperatorHmi.Services;

public static class GlobalCons
{
	public static class MonitorNotification
	{
		/// <summary>
		/// The pipe that tells a connected operator client of each new monitor deployment.
		/// </summary>
		public const string NOTIFICATIONPIPE = MonitorNotificationPipeInfo.Name;

		/// <summary>
		/// The account given access to the pipe (Windows only): the one the server runs under.
		/// </summary>
		public static readonly string PIPEUSER = Environment.UserName;
	}
}
