using Welvidor.LoggerLibrary;

namespace Welvidor.Utils
{
	/// <summary>
	/// The application's own error: creating one writes its message to the log, whether it is
	/// thrown or not.
	/// </summary>
	public class ApplicationException : System.ApplicationException
	{
		public ApplicationException( string message ) : base( message )
		{
			Logger.Error( message );
		}
	}
}
