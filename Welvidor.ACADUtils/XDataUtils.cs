using System;
using System.Text;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;

namespace Welvidor.ACADUtils
{
	/// <summary>
	/// Keeps named string values in an entity's XData under an application name. A value is
	/// stored as its name, "{", the value in strings of at most 255 characters (AutoCAD's limit
	/// for one XData string), and "}".
	/// </summary>
	public class XDataUtils
	{
		const int MaxXDataStringLength = 255;

		/// <summary>
		/// Returns an empty string when the entity has no such value.
		/// </summary>
		public static string GetXData( string handle, string appName, string name )
		{
			Document doc = Application.DocumentManager.MdiActiveDocument;

			using( Transaction trans = doc.TransactionManager.StartTransaction() )
			{
				DBObject obj = trans.GetObject( ACADUtils.GetObjectId( handle ), OpenMode.ForRead );
				ResultBuffer rb = obj.GetXDataForApplication( appName );
				trans.Commit();
				if( rb == null )
				{
					return "";
				}

				TypedValue[] values = rb.AsArray();
				for( int i = 0; i + 1 < values.Length; i++ )
				{
					if( values[ i ].TypeCode == (int)DxfCode.ExtendedDataAsciiString && (string)values[ i ].Value == name
						&& values[ i + 1 ].TypeCode == (int)DxfCode.ExtendedDataControlString && (string)values[ i + 1 ].Value == "{" )
					{
						StringBuilder value = new StringBuilder();
						for( int j = i + 2; j < values.Length && values[ j ].TypeCode == (int)DxfCode.ExtendedDataAsciiString; j++ )
						{
							value.Append( (string)values[ j ].Value );
						}
						return value.ToString();
					}
				}
			}
			return "";
		}

		/// <summary>
		/// Registers appName in the drawing when needed and replaces that application's XData on
		/// the entity with the value.
		/// </summary>
		public static void SetXData( string handle, string appName, string name, string value )
		{
			Document doc = Application.DocumentManager.MdiActiveDocument;

			// Lock the document, the palette calls in from outside a command.
			using( doc.LockDocument() )
			using( Transaction trans = doc.TransactionManager.StartTransaction() )
			{
				RegAppTable regAppTable = (RegAppTable)trans.GetObject( doc.Database.RegAppTableId, OpenMode.ForRead );
				if( !regAppTable.Has( appName ) )
				{
					regAppTable.UpgradeOpen();
					RegAppTableRecord regApp = new RegAppTableRecord();
					regApp.Name = appName;
					regAppTable.Add( regApp );
					trans.AddNewlyCreatedDBObject( regApp, true );
				}

				ResultBuffer rb = new ResultBuffer( new TypedValue( (int)DxfCode.ExtendedDataRegAppName, appName ),
													new TypedValue( (int)DxfCode.ExtendedDataAsciiString, name ),
													new TypedValue( (int)DxfCode.ExtendedDataControlString, "{" ) );
				for( int i = 0; i < value.Length; i += MaxXDataStringLength )
				{
					rb.Add( new TypedValue( (int)DxfCode.ExtendedDataAsciiString, value.Substring( i, Math.Min( MaxXDataStringLength, value.Length - i ) ) ) );
				}
				rb.Add( new TypedValue( (int)DxfCode.ExtendedDataControlString, "}" ) );

				DBObject obj = trans.GetObject( ACADUtils.GetObjectId( handle ), OpenMode.ForWrite );
				obj.XData = rb;

				trans.Commit();
			}
		}
	}
}
