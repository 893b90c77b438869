using log4net;

namespace Welvidor.LoggerLibrary
{
	/// <summary>
	/// Holds the application's log4net logger; the host configures log4net
	/// (ApplicationLoader.Initialize).
	/// </summary>
	public class Logger
	{
		private static readonly ILog mLog = LogManager.GetLogger( typeof( Logger ) );

		public static void Error( string message )
		{
			mLog.Error( message );
		}
	}
}
