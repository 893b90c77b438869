using System.Windows.Media.Media3D;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace Welvidor.ACADUtils
{
	/// <summary>
	/// Places newly created parts: the user picks the point the base point goes to, and every part
	/// is moved by the X and Y of that displacement, in plan only: each part keeps its height.
	/// </summary>
	public class JigglerUtils
	{
		public enum JigglingResult
		{
			JIGGLING_RESULT_SUCCESS = 0,
			JIGGLING_RESULT_CANCELLED = 1
		}

		/// <summary>
		/// A cancelled pick moves nothing.
		/// </summary>
		public static JigglingResult Jigg( AcadHandlesList parts, Point3D basePoint )
		{
			Document doc = Application.DocumentManager.MdiActiveDocument;

			Point3d acadBasePoint = new Point3d( basePoint.X, basePoint.Y, basePoint.Z );
			PromptPointOptions ppo = new PromptPointOptions( "\nSpecify insertion point:" );
			ppo.BasePoint = acadBasePoint;
			ppo.UseBasePoint = true;
			PromptPointResult ppr = doc.Editor.GetPoint( ppo );
			if( ppr.Status != PromptStatus.OK )
			{
				return JigglingResult.JIGGLING_RESULT_CANCELLED;
			}

			// The picked point is in the UCS, the parts in the WCS.
			Point3d picked = ppr.Value.TransformBy( doc.Editor.CurrentUserCoordinateSystem );
			Matrix3d displacement = Matrix3d.Displacement( new Vector3d( picked.X - acadBasePoint.X, picked.Y - acadBasePoint.Y, 0 ) );

			using( doc.LockDocument() )
			using( Transaction trans = doc.TransactionManager.StartTransaction() )
			{
				foreach( string handle in parts.GetHandlesList() )
				{
					Entity entity = (Entity)trans.GetObject( ACADUtils.GetObjectId( handle ), OpenMode.ForWrite );
					entity.TransformBy( displacement );
				}
				trans.Commit();
			}
			return JigglingResult.JIGGLING_RESULT_SUCCESS;
		}

		/// <summary>
		/// Ends a pick that is running, as ACADUtils.CancelCommand ends a command.
		/// </summary>
		public static void CancelJiggling()
		{
			ACADUtils.CancelCommand();
		}
	}
}
