using System;
using System.Windows.Media.Media3D;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Welvidor.Utils;

namespace Welvidor.ACADUtils
{
	public class ACADUtils
	{
		static bool mTrackPoint = false;
		static Point3d mTrackedPoint = new Point3d();

		public static Point3D AcquirePoint( string text )
		{
			try
			{
				Document doc = Application.DocumentManager.MdiActiveDocument;

				PromptPointOptions prPointOptions = new PromptPointOptions( "" );

				prPointOptions.Message = "\n" + text;
				PromptPointResult prPointResult = doc.Editor.GetPoint( prPointOptions );

				return new Point3D( prPointResult.Value.X, prPointResult.Value.Y, prPointResult.Value.Z );
			}
			catch( System.Exception exception )
			{
				new Welvidor.Utils.ApplicationException( exception.Message );
			}

			return new Point3D( 0, 0, 0 );
		}
		static bool AcquirePoint3d( string text, out Point3d point )
		{
			try
			{
				Document doc = Application.DocumentManager.MdiActiveDocument;

				PromptPointOptions ppo = new PromptPointOptions( "" );

				ppo.Message = "\n" + text;
				PromptPointResult ppr = doc.Editor.GetPoint( ppo );
				if( ppr.Status == PromptStatus.OK )
				{
					point = ppr.Value;
					return true;
				}
			}
			catch( System.Exception exception )
			{
				new Welvidor.Utils.ApplicationException( exception.Message );
			}

			// Return unsuccess
			point = new Point3d();
			return false;
		}

		public static void Editor_PromptedForDistance( object sender, PromptDoubleResultEventArgs e )
		{
		}

		public static void Editor_PointMonitor( object sender, PointMonitorEventArgs e )
		{
			// Capture the pick point to mTrackedPoint
			if( !mTrackPoint )
			{
				mTrackedPoint = e.Context.RawPoint;
				// Inside the negated test this assignment leaves the flag at false, so every
				// monitor event overwrites the tracked point.
				mTrackPoint = false;
			}
		}

		// Asks the user for a distance.
		public static double GetDistance( string text )
		{
			try
			{
				Document doc = Application.DocumentManager.MdiActiveDocument;

				// Ask the user for a distance
				PromptDistanceOptions prDistanceOptions = new PromptDistanceOptions( text + "\n" );
				// Adds a keyword so that pressing Enter can end the prompt; MeasureDistance then
				// treats a Keyword result like OK.
				prDistanceOptions.Keywords.Add( "\r", "", "", false, true );

				PromptDoubleResult result = doc.Editor.GetDistance( prDistanceOptions );
				// Escape is sent twice to clear the prompt left on the command line; a non-OK
				// result still returns its Value.
				doc.SendStringToExecute( "\x1b\x1b", false, false, false );
				return result.Value;
			}
			catch( System.Exception exception )
			{
				new Welvidor.Utils.ApplicationException( exception.Message );
			}

			return 0.0;
		}

		/// <summary>
		/// Returns false and leaves both ref arguments unchanged when the base point or the
		/// distance prompt fails. The vector is taken from the last cursor position seen by the
		/// point monitor, not from the returned distance.
		/// </summary>
		public static bool MeasureDistance( string text, ref Point3D startPoint, ref Vector3D vector )
		{
			Document doc = Application.DocumentManager.MdiActiveDocument;

			bool bOk = true;

			try
			{
				//First set the flag to false so we start listening to events
				mTrackPoint = false;

				// The monitor is attached before prompting, so mTrackedPoint follows the cursor
				// during the distance prompt; it is detached after the try block on every path.
				doc.Editor.PointMonitor += new PointMonitorEventHandler( Editor_PointMonitor );

				// present a point for measuring the distance - let's shift italong the Z axis to the 0-plane
				Point3d ptPrev;
				// Z is flattened to 0 on both points, so the measured vector stays in the XY
				// plane.
				bOk = AcquirePoint3d( text, out ptPrev );
				if( bOk )
				{
					ptPrev = new Point3d( ptPrev.X, ptPrev.Y, 0 );

					// Ask the user to measure the distance from the measured point
					PromptDistanceOptions prDistanceOptions = new PromptDistanceOptions( "" );
					prDistanceOptions.BasePoint = ptPrev;
					prDistanceOptions.UseBasePoint = true;
					prDistanceOptions.Keywords.Add( "\r", "", "", false, true );

					// Get the result
					PromptDoubleResult result = doc.Editor.GetDistance( prDistanceOptions );
					switch( result.Status )
					{
						case Autodesk.AutoCAD.EditorInput.PromptStatus.Keyword:
						case Autodesk.AutoCAD.EditorInput.PromptStatus.OK:
							//In this case you can inspect the final point.
							// Take the picked point
							Point3d ptTemp = mTrackedPoint.TransformBy( Application.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem.Inverse() );
							ptTemp = new Point3d( ptTemp.X, ptTemp.Y, 0 );

							// Get orthogonal mode
							bool bOrthogonal = IsOrthModeOn();

							// Change the vector
							Vector3D measuredVector = new Vector3D( ptTemp.X - ptPrev.X, ptTemp.Y - ptPrev.Y, ptTemp.Z - ptPrev.Z );

							// With ORTHOMODE on, the smaller axis component is zeroed; for a move
							// of (3, 5) the vector becomes (0, 5). On a tie such as (4, 4) both
							// components are kept.
							if( bOrthogonal )
							{
								// Get direction
								double xLength = ( new Vector2d( ptTemp.X - ptPrev.X, 0 ) ).Length;
								double yLength = ( new Vector2d( 0, ptTemp.Y - ptPrev.Y ) ).Length;

								if( xLength < yLength )
								{
									measuredVector.X = 0;
								}
								else if( yLength < xLength )
								{
									measuredVector.Y = 0;
								}
							}

							vector = measuredVector;

							startPoint = AcadPointToDotNetPoint( ptPrev );

							bOk = true;

							break;

						default:
							// No distance selected
							bOk = false;
							break;
					}
				}

			}
			catch( System.Exception exception )
			{
				new Welvidor.Utils.ApplicationException( exception.Message );
				bOk = false;
			}

			// Remove the monitor listener
			doc.Editor.PointMonitor -= new PointMonitorEventHandler( Editor_PointMonitor );

			// It's necessary to remove the text from the comman line - if the measurement was unsuccessful
			if( !bOk )
			{
				// On failure Escape is sent twice to clear the leftover prompt from the command
				// line.
				doc.SendStringToExecute( "\x1b\x1b", false, false, false );
			}

			return bOk;
		}

		private static Point3D AcadPointToDotNetPoint( Point3d acadPoint )
		{
			// small util function - converts ACAD Point3d type to .NET Point3D
			Point3D result = new Point3D( acadPoint.X, acadPoint.Y, acadPoint.Z );
			return result;
		}

		private static Point3d dotNetPointToAcadPoint( Point3D dotNetPoint )
		{
			// small util function - converts .NET Point3D type to ACAD Point3d
			Point3d result = new Point3d( dotNetPoint.X, dotNetPoint.Y, dotNetPoint.Z );
			return result;
		}

		private static Vector3D AcadVectorToDotNetVector( Vector3d acadVector )
		{
			// small util function - converts ACAD Vector3d type to .NET Vector3D
			Vector3D result = new Vector3D( acadVector.X, acadVector.Y, acadVector.Z );
			return result;
		}

		private static Vector3d dotNetVectorToAcadVector( Vector3D dotNetVector )
		{
			// small util function - converts .NET Vector3D type to ACAD Vector3d
			Vector3d result = new Vector3d( dotNetVector.X, dotNetVector.Y, dotNetVector.Z );
			return result;
		}

		public static Vector3D TransformByUCS( Vector3D vector )
		{
			// Change the Vector to ACAD format
			Vector3d acadVector = dotNetVectorToAcadVector( vector );

			// Then apply the transformation to it
			acadVector = acadVector.TransformBy( Application.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem );

			// Finally return it to the .NET Vector
			vector = AcadVectorToDotNetVector( acadVector );
			return vector;
		}

		/// <summary>
		/// Returns an empty list when nothing is picked or an error occurs; retVal is set only when
		/// the prompt returns without throwing.
		/// </summary>
		public static AcadHandlesList SelectObjects( string prompt, ref SelectObjectsRetVal retVal, bool bSingleOnly )
		{
			AcadHandlesList ids = new AcadHandlesList();
			try
			{
				Document doc = Application.DocumentManager.MdiActiveDocument;

				// Start the transaction
				using( Transaction trans = doc.TransactionManager.StartTransaction() )
				{
					try
					{
						// Ask the user to select entities
						PromptSelectionOptions prSelOpts = new PromptSelectionOptions();
						prSelOpts.SingleOnly = bSingleOnly;
						prSelOpts.SinglePickInSpace = bSingleOnly;
						prSelOpts.MessageForAdding = prompt;
						PromptSelectionResult acPrompt = doc.Editor.GetSelection( prSelOpts );

						// If the prompt status was Ok
						if( acPrompt.Status == PromptStatus.OK )
						{
							// Get the selection set
							SelectionSet acSSet = acPrompt.Value;

							// Step through the objects in the selection set
							foreach( SelectedObject acSSObj in acSSet )
							{
								// Check to make sure a valid SelectedObject object was returned
								if( acSSObj != null )
								{
									// Open the selected object for read
									Entity ent = trans.GetObject( acSSObj.ObjectId, OpenMode.ForRead ) as Entity;
									if( ent != null )
									{
										// The handle is stored as lowercase hex without leading
										// zeros, which GetObjectId parses back with base 16.
										ids.Add( Convert.ToString( ent.Handle.Value, 16 ) );
									}
								}
							}

							retVal = SelectObjectsRetVal.OK;
						}
						else if( acPrompt.Status == PromptStatus.Cancel )
						{
							retVal = SelectObjectsRetVal.Cancelled;
						}
						else if( acPrompt.Status == PromptStatus.Error )
						{
							retVal = SelectObjectsRetVal.Error;
						}
						else
						{
							retVal = SelectObjectsRetVal.OK;
						}
					}
					catch( System.Exception exception )
					{
						trans.Abort();

						new Welvidor.Utils.ApplicationException( exception.Message );
					}
				}
			}
			catch( System.Exception exception )
			{
				new Welvidor.Utils.ApplicationException( exception.Message );
			}

			return ids;
		}

		/// <summary>
		/// Rotates only the XY part of rotateByAngle by the angle from angleFrom to angleTo.
		/// GetAngleTo gives the unsigned angle in [0, π], so the turn direction is always
		/// counterclockwise; Z is kept.
		/// </summary>
		public static Point3D RotateVectorByAngle( Vector3D angleFrom, Vector3D angleTo, Point3D rotateByAngle )
		{
			Vector2d acadAngleFrom = new Vector2d( angleFrom.X, angleFrom.Y );
			Vector2d acadAngleTo = new Vector2d( angleTo.X, angleTo.Y );
			Vector2d acadRotateByAngle = new Vector2d( rotateByAngle.X, rotateByAngle.Y );

			// A zero-length input vector leaves this angle undefined.
			double angle = acadAngleFrom.GetAngleTo( acadAngleTo );
			acadRotateByAngle = acadRotateByAngle.RotateBy( angle );

			rotateByAngle.X = acadRotateByAngle.X;
			rotateByAngle.Y = acadRotateByAngle.Y;
			return rotateByAngle;
		}

		public static Vector3D RotateVector( Vector3D vector, double angle )
		{
			Vector2d vec2D = new Vector2d( vector.X, vector.Y );
			Vector2d rotatedVector = vec2D.RotateBy( angle );

			vector.X = rotatedVector.X;
			vector.Y = rotatedVector.Y;
			return vector;
		}

		public static double GetAngle( Vector3D vector1, Vector3D vector2 )
		{
			Vector3d acadVector1 = new Vector3d( vector1.X, vector1.Y, vector1.Z );
			Vector3d acadVector2 = new Vector3d( vector2.X, vector2.Y, vector2.Z );
			return acadVector1.GetAngleTo( acadVector2 );
		}

		/// <summary>
		/// Translates in X and Y only; the Z component of moveByVector is ignored. For (1,2,3)
		/// moved by (4,5,6) the result is (5,7,3).
		/// </summary>
		public static Point3D MovePointByVector( Point3D position, Vector3D moveByVector )
		{
			double[] matrixValues = new double[ 16 ] { 1, 0, 0, moveByVector.X,
														0, 1, 0, moveByVector.Y,
														0, 0, 1, 0,
														0, 0, 0, 1
													};
			Matrix3d moveXY = new Matrix3d( matrixValues );

			Point3d ptTemp = new Point3d( position.X, position.Y, position.Z );
			ptTemp = ptTemp.TransformBy( moveXY );

			Point3D result = new Point3D( ptTemp.X, ptTemp.Y, ptTemp.Z );
			return result;
		}

		public static void CancelCommand()
		{
			Document doc = Application.DocumentManager.MdiActiveDocument;

			// Cancel the command by sending Escape twice to the active document
			doc.SendStringToExecute( "\x1b\x1b", false, false, false );
		}

		/// <summary>
		/// The points are taken as UCS coordinates and converted to WCS by the UCS matrix. Returns
		/// the new line's handle as a hex string, or an empty string on failure.
		/// </summary>
		public static string AddLine( Point3D startPoint, Point3D endPoint )
		{
			try
			{
				Document doc = Application.DocumentManager.MdiActiveDocument;

				// Lock the document so no-one can interfere with us, and start the transaction
				using( doc.LockDocument() )
				using( Transaction trans = doc.TransactionManager.StartTransaction() )
				{
					try
					{
						// Open the Block table record Model space
						BlockTable myBlock = trans.GetObject( doc.Database.BlockTableId, OpenMode.ForRead ) as BlockTable;
						BlockTableRecord myModelspace = trans.GetObject( myBlock[ BlockTableRecord.ModelSpace ], OpenMode.ForWrite ) as BlockTableRecord;

						// Create a 2D line in ModelSpace
						Line myLine = new Line( new Point3d( startPoint.X, startPoint.Y, startPoint.Z ), new Point3d( endPoint.X, endPoint.Y, endPoint.Z ) );
						// Applies the UCS transform before the line is appended, so the stored
						// geometry is in WCS.
						myLine.TransformBy( doc.Editor.CurrentUserCoordinateSystem );
						ObjectId id = myModelspace.AppendEntity( myLine );
						trans.AddNewlyCreatedDBObject( myLine, true );

						// Save the changes and dispose of the transaction
						trans.Commit();

						return id.Handle.ToString();
					}
					catch( System.Exception exception )
					{
						trans.Abort();

						new Welvidor.Utils.ApplicationException( exception.Message );
					}
				}
			}
			catch( System.Exception exception )
			{
				new Welvidor.Utils.ApplicationException( exception.Message );
			}

			return "";
		}

		public static void RemoveObject( string handle )
		{
			try
			{
				// Parsing happens outside the transaction; a malformed hex string or an unknown
				// handle lands in the outer catch.
				ObjectId id = GetObjectId( handle );

				Document doc = Application.DocumentManager.MdiActiveDocument;

				// Lock the document so no-one can interfere with us, and start the transaction
				using( doc.LockDocument() )
				using( Transaction trans = doc.TransactionManager.StartTransaction() )
				{
					try
					{
						// Load a entity for write (erase)
						Entity entity = (Entity)trans.GetObject( id, OpenMode.ForWrite );

						// Erase it
						entity.Erase();

						trans.Commit();
					}
					catch( System.Exception exception )
					{
						trans.Abort();

						new Welvidor.Utils.ApplicationException( exception.Message );
					}
				}
			}
			catch( System.Exception exception )
			{
				new Welvidor.Utils.ApplicationException( exception.Message );
			}
		}

		public static ObjectId GetObjectId( string handleStr )
		{
			Document doc = Application.DocumentManager.MdiActiveDocument;

			// Convert the hex handle string to long
			long itemHandle = Convert.ToInt64( handleStr, 16 );

			// Get the entity's handle from that
			Handle acHand = new Handle( itemHandle );

			// Finally get its ObjectId
			ObjectId acObjId = doc.Database.GetObjectId( false, acHand, 0 );

			return acObjId;
		}

		public static bool IsOrthModeOn()
		{
			object systemVariableValue = Application.GetSystemVariable( "ORTHOMODE" );
			// Any nonzero value counts as on.
			return Convert.ToInt32( systemVariableValue ) > 0;
		}

		// Transforms a point from the current UCS to the WCS
		static public Point3D TransformPointToWCS( Point3D pointToTransform )
		{
			Point3d result;

			// Grab the Editor, needed for the ambient coordinate system
			Document doc = Application.DocumentManager.MdiActiveDocument;
			Editor ed = doc.Editor;

			// We'll use a Matrix taking the coordinate system into consideration
			Matrix3d matTransform;

			// Source coordinate system always from UCS
			Matrix3d matUcs = ed.CurrentUserCoordinateSystem;
			CoordinateSystem3d cs3dUcs = matUcs.CoordinateSystem3d;
			// The transform maps the WCS axes onto the UCS axes, so UCS coordinates (1,0,0) become
			// the UCS origin plus the UCS X axis in WCS.
			matTransform = Matrix3d.AlignCoordinateSystem(
					Point3d.Origin, Vector3d.XAxis,
					Vector3d.YAxis, Vector3d.ZAxis,
					cs3dUcs.Origin, cs3dUcs.Xaxis,
					cs3dUcs.Yaxis, cs3dUcs.Zaxis);

			// We'll transform the point and apply that
			result = dotNetPointToAcadPoint( pointToTransform ).TransformBy( matTransform );

			return AcadPointToDotNetPoint( result );
		}

		// Transforms a vector from the current UCS to the WCS
		static public Vector3D TransformVectorToWCS( Vector3D vectorToTransForm )
		{
			Vector3d result;

			// Grab the Editor, needed for the ambient coordinate system
			Document doc = Application.DocumentManager.MdiActiveDocument;
			Editor ed = doc.Editor;

			// We'll use a Matrix taking the coordinate system into consideration
			Matrix3d matTransform;

			// Source coordinate system always from UCS
			Matrix3d matUcs = ed.CurrentUserCoordinateSystem;
			CoordinateSystem3d cs3dUcs = matUcs.CoordinateSystem3d;
			matTransform = Matrix3d.AlignCoordinateSystem(
					Point3d.Origin, Vector3d.XAxis,
					Vector3d.YAxis, Vector3d.ZAxis,
					cs3dUcs.Origin, cs3dUcs.Xaxis,
					cs3dUcs.Yaxis, cs3dUcs.Zaxis );

			// We'll transform the vector and apply that
			result = dotNetVectorToAcadVector( vectorToTransForm ).TransformBy( matTransform );

			return AcadVectorToDotNetVector( result );
		}
	}
}
