/*
 * Holds the data for one MagiCAD custom part and creates that part in the drawing. The constructor
 * stores the system ID, user code, XData text, placement vectors and QModel geometry, while the
 * QModel parameters live as a "name=value;" string that the get and set helpers parse and rebuild.
 * CreateObject then places the part, attaches geometry and XData, and keeps the returned handle.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Welvidor.ACADUtils;
using Welvidor.LoggerLibrary;
using System.Windows.Media.Media3D;

namespace Zenrobex.BusinessLogic
{
    public class MagiCADObject
    {
        #region Attributes

        /// <summary>
        /// Stays empty until CreateObject stores the handle of the created entity.
        /// </summary>
        private String mACADHandle = String.Empty;
        public String ACADHandle
        {
            get { return mACADHandle; }
        }
        public String mSystemID = String.Empty;
        public String mUserCode = String.Empty;
        public String mXData = String.Empty;
        public Point3D mPosition = new Point3D(0, 0, 0);
        public Vector3D mDirection = new Vector3D(0, 1, 0);
        public Vector3D mNormal = new Vector3D(0, 0, 1);
        public String mQModelFileName = String.Empty;
        public String mQModelParams = String.Empty;

        #endregion Attributes

        #region Constructor
        
        public MagiCADObject(String SystemID, String UserCode, String XData, Point3D Position, Vector3D Direction, Vector3D Normal, String QModelFileName, String QModelParams)
        {
            mSystemID = SystemID;
            mUserCode = UserCode;
            mXData = XData;
            mPosition = Position;
            mDirection = Direction;
            mNormal = Normal;
            mQModelFileName = QModelFileName;
            mQModelParams = QModelParams;            
        }

        #endregion Constructor

        #region Public methods

        /// <summary>
        /// Parses "a=1;b=2;" into a→1 and b→2; pieces without exactly one '=' are dropped (such as
        /// the empty piece after a trailing ';', or "a=b=c"), and a repeated name keeps its last
        /// value. A null string yields an empty dictionary.
        /// </summary>
        public Dictionary<String, String> GenerateQModelParamsDictionary()
        {
            if (mQModelParams == null)
            {
                return new Dictionary<string, string>();
            }
            String[] vals = mQModelParams.Split(';');
            Dictionary<String, String> retVal = new Dictionary<string, string>();
            foreach (String str in vals)
            {
                String[] tmpValArr = str.Split('=');
                if (tmpValArr.Length == 2)
                {
                    retVal[tmpValArr[0]] = tmpValArr[1];
                }
            }
            return retVal;
        }

        /// <summary>
        /// Rebuilds the whole string from the parsed dictionary, so malformed pieces vanish and
        /// every pair ends with ';'; e.g. "w=10;" plus ("h", "5") yields a string holding both
        /// "w=10;" and "h=5;".
        /// </summary>
        public void SetQModelParam(String ParamName, String ParamValue)
        {
            Dictionary<String, String> vals = GenerateQModelParamsDictionary();
            vals[ParamName] = ParamValue;
            StringBuilder builder = new StringBuilder();
            foreach (KeyValuePair<String, String> keyVal in vals)
            {
                builder.Append(String.Format("{0}={1};", keyVal.Key, keyVal.Value));
            }
            mQModelParams = builder.ToString();
        }

        /// <summary>
        /// A missing name and an empty value both come back as an empty string.
        /// </summary>
        public String GetQModelParam(String ParamName)
        {
            String retVal = String.Empty;
            Dictionary<String, String> vals = GenerateQModelParamsDictionary();
            if (vals.TryGetValue(ParamName, out retVal))
            {
                return retVal;
            }
            return String.Empty;            
        }

        public void CreateObject()
        {
            MagiComUtils magiCADUtils = MagiComUtils.GetMagiComUtilsInstance();
            // Parameters and geometry are read at this point, so any SetQModelParam call must come
            // first; the handle returned here is needed by each of the following calls.
            mACADHandle = magiCADUtils.CreateCustomObject(mSystemID, mPosition, mDirection, mNormal, AppConstants.MagiCAD_CustomPartType, mUserCode, AppConstants.AutoCAD_DefaultLayer);
            magiCADUtils.SetGeometryForCustomObject(mACADHandle, mQModelFileName, mQModelParams);
            magiCADUtils.SetPartAttribute<Int32>(mACADHandle, "/part/behavior/list/append", 199012);
            //insert XData
            XDataUtils.SetXData(mACADHandle, AppConstants.XDataApplicationName, AppConstants.XDataVariableName, mXData);
        }
        #endregion Public methods
    }
}
