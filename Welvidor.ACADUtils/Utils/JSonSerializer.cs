using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace Welvidor.Utils
{
	/// <summary>
	/// JSON text of [DataContract] classes, written on one line.
	/// </summary>
	public class JSonSerializer
	{
		public static string Serialize<T>( T obj )
		{
			DataContractJsonSerializer serializer = new DataContractJsonSerializer( typeof( T ) );
			using( MemoryStream stream = new MemoryStream() )
			{
				serializer.WriteObject( stream, obj );
				// DataContractJsonSerializer writes UTF-8 by default, so decoding with UTF-8 gives
				// back the text that Deserialize turns into bytes the same way.
				return Encoding.UTF8.GetString( stream.ToArray() );
			}
		}

		public static T Deserialize<T>( string json )
		{
			DataContractJsonSerializer serializer = new DataContractJsonSerializer( typeof( T ) );
			using( MemoryStream stream = new MemoryStream( Encoding.UTF8.GetBytes( json ) ) )
			{
				return (T)serializer.ReadObject( stream );
			}
		}
	}
}
