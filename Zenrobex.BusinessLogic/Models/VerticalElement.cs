/*
 * Builds a vertical element as CAD parts: an optional connecting part at the top, then a stack of
 * vertical segments that fill the room height, each no longer than the maximum element length. The
 * constructor takes its default sizes from the shared settings instance. CreateElement serializes
 * the object itself into each part, so it sets mLength, mIsConnectElement and mIsOnFloor just
 * before making each part. The segments are grouped as a package under the first segment and
 * dragged together by the jiggler, and every part is erased if jiggling fails. UpdateElement
 * rewrites one existing part's stored data and model parameters from those same per-part fields.
 */
using System;
using System.Text;
using System.Linq;
using System.Windows.Media.Media3D;
using System.Runtime.Serialization;

using Welvidor.ACADUtils;

namespace Zenrobex.BusinessLogic.Models
{
    [Serializable]
    [DataContract]
    public class VerticalElement: ZenrobexElement
    {
        #region Members
        /// <summary>
        /// Reported as E=1 in the model parameters only when the part is also on the floor.
        /// </summary>
        [DataMember]
        bool mElectricDevice;

        /// <summary>
        /// Request flag: when true, CreateElement makes a connecting part before the vertical
        /// segments.
        /// </summary>
        [DataMember]
        bool mConnectElement;

        /// <summary>
        /// Per-part flag with no public setter. It is true only while the connecting part is being
        /// created, and UpdateElement uses it to pick the parameter format.
        /// </summary>
        [DataMember]
        bool mIsConnectElement;

        /// <summary>
        /// Defaults to the room height, but CreateElement reads the room height from the settings,
        /// not from this field.
        /// </summary>
        [DataMember]
        double mHeight;
        [DataMember]
        double mConnectElementWidth;
        [DataMember]
        double mConnectElementDepth;
        [DataMember]
        public bool RoofInstallationVerticalElem { get; set; }
        /// <summary>
        /// True only for the first vertical segment created, which becomes the package owner.
        /// </summary>
        [DataMember]
        bool mIsOnFloor;
        #endregion

        #region Constructors
        /// <summary>
        /// The vertical parts use the vertical-specific width and depth, while the connecting part
        /// uses the general width and depth.
        /// </summary>
        public VerticalElement():
            base(ProductTypes.VerticalElement)
        {
            mWidth = GeneralSettings.GetInstance().WidthVertical;
            mDepth = GeneralSettings.GetInstance().DepthVertical;
            mHeight = GeneralSettings.GetInstance().RoomHeight;
            mConnectElementWidth = GeneralSettings.GetInstance().Width;
            mConnectElementDepth = GeneralSettings.GetInstance().Depth;
            mElectricDevice = false;
            mRoofInstallation = false;
            mConnectElement = false;
            mIsConnectElement = false;
            mIsOnFloor = false;
        }
        #endregion

        #region Properties

        public bool ConnectElement { get { return mConnectElement; } set { mConnectElement = value; } }
        public bool IsConnectElement { get { return mIsConnectElement; } }
        public double Height { get { return mHeight; } set { mHeight = value; } }
        public double ConnectElementWidth { get { return mConnectElementWidth; } set { mConnectElementWidth = value; } }
        public double ConnectElementDepth { get { return mConnectElementDepth; } set { mConnectElementDepth = value; } }
        /// <summary>
        /// Matches the mLength that CreateElement assigns to the connecting part.
        /// </summary>
        public double ConnectElementLength { get { return mWidth + AppConstants.ConnectElementAdditionalLength; } }
        public bool IsOnFloor { get { return mIsOnFloor; } set { mIsOnFloor = value; } }
        public bool ElectricDevice { get { return mElectricDevice; } set { mElectricDevice = value; } }
        #endregion

        #region Private Methods
        /// <summary>
        /// Width, depth and length are truncated by the int casts. E uses the mIsOnFloor field
        /// while FM uses the is_on_floor argument, and CreateElement passes the field, so the two
        /// agree there. Example: width 200.7, depth 100, length 2500, on the floor with the device
        /// flag gives W=200;H=100;L=2500;E=1;FM=1 and then A.
        /// </summary>
        string GenerateQModelParams(double length, bool is_on_floor)
        {
            bool electric_dev = false;
            if (mElectricDevice && mIsOnFloor)
                electric_dev = true;

            StringBuilder builder = new StringBuilder();
            builder.AppendFormat("W={0};H={1};L={2};E={3};FM={4};A={5};", (int)mWidth, (int)mDepth, (int)length, electric_dev ? 1 : 0, is_on_floor ? 1 : 0, ELEMENT_DIAGONAL_SIZE);

            return builder.ToString();
        }

        /// <summary>
        /// L is not cast to int, so it can print with decimals. HH and HW carry the vertical
        /// element's depth and width.
        /// </summary>
        string GenerateQModelParamsConnectElement()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendFormat("W={0};H={1};L={2};HH={3};HW={4};;A={5};", (int)mConnectElementWidth, (int)mConnectElementDepth, mWidth + AppConstants.ConnectElementAdditionalLength, (int)mDepth, (int)mWidth, ELEMENT_DIAGONAL_SIZE);

            return builder.ToString();
        }
        #endregion

        #region Public Methods
        public override bool CreateElement()
        {
            
            // Settings are validated before any part is created.
            GeneralSettings.GetInstance().ValidateMagiCADSettings();
            MagiComUtils magiCADUtils = MagiComUtils.GetMagiComUtilsInstance();

            // Only the floor's Z is used: every part sits at X=0, Y=0 plus its own Z offset above
            // the floor.
            Point3D insertionPoint = magiCADUtils.GetPartAttribute<Point3D>(string.Empty, "/dwg/floor/position/wcs"); //Get from floor
            string jiggledComponent = string.Empty;
            string ElementComponent = string.Empty;
            AcadHandlesList handlesList = new AcadHandlesList();

            double height = GeneralSettings.GetInstance().RoomHeight;
            Point3D newPosition = new Point3D(0, 0, height);


            MagiCADObject magiCADObject;
            // The connecting part is placed at the full room height, and its width is then taken
            // off the height the segments must fill. Example: room 2700 and connect width 200
            // leave 2500 for the segments.
            if (mConnectElement)
            {
                // These fields are set before Serialize so that the stored copy describes a
                // connecting part that is not on the floor.
                mLength = mWidth + AppConstants.ConnectElementAdditionalLength;
                mIsConnectElement = true;
                mIsOnFloor = false;
                magiCADObject = new MagiCADObject(GeneralSettings.GetInstance().SystemID,
                                                 "MECO",
                                                 ApplicationSelializer.Serialize<VerticalElement>(this),
                                                 new Point3D(newPosition.X, newPosition.Y, newPosition.Z + insertionPoint.Z),
                                                 ACADUtils.TransformByUCS(new Vector3D(1.0, 0, 0)),
                                                 new Vector3D(0, 0, 1.0),
                                                 AppConstants.GetQmodelFilePath("zenrobex_connect_001.qmd"),
                                                 GenerateQModelParamsConnectElement());

                magiCADObject.CreateObject();
                handlesList.Add(magiCADObject.ACADHandle);
                // When the connecting part exists, it is the reference point for jiggling.
                jiggledComponent = magiCADObject.ACADHandle;

                height -= mConnectElementWidth;
            }

            //Zenrobex vertical element
            mIsOnFloor = true;
            
            // Each segment is inserted at its upper end, because Z grows by the segment's length
            // before placement. Example: if the maximum were 2000 and the height 2500, the
            // segments would get lengths 2000 and 500 and tops at 2000 and 2500. The loop does not
            // run when the height is not positive.
            newPosition.Z = 0;
            while (height > 0)
            {
                double length = height > AppConstants.MaxElementLength ? AppConstants.MaxElementLength : height;
                height -= length;
                mLength = length;
                mIsConnectElement = false;
                newPosition.Z += length;

                magiCADObject = new MagiCADObject(GeneralSettings.GetInstance().SystemID,
                                                  "MEVR",
                                                  ApplicationSelializer.Serialize<VerticalElement>(this),
                                                  new Point3D(newPosition.X, newPosition.Y, newPosition.Z + insertionPoint.Z),
                                                  ACADUtils.TransformByUCS(new Vector3D(1.0, 0, 0)),
                                                  new Vector3D(0, 0, 1.0),
                                                  AppConstants.GetQmodelFilePath("zenrobex_vert_001.qmd"),
                                                  GenerateQModelParams(length, mIsOnFloor));
                magiCADObject.CreateObject();

                // The first segment becomes the package owner. Clearing the flag means later
                // segments are serialized as not on the floor.
                if (mIsOnFloor)
                {
                    ElementComponent = magiCADObject.ACADHandle;//Set this for package
                    mIsOnFloor = false;
                }
                else
                {
                    handlesList.Add(magiCADObject.ACADHandle);//Add others
                }

                // The exact comparison works because the last length equals the remaining height,
                // so the subtraction gives exactly 0. Without a connecting part, the top segment
                // is the jiggle reference.
                if(height == 0)
                {
                    if(jiggledComponent == string.Empty)
                        jiggledComponent = magiCADObject.ACADHandle;
                }
                
            }

            // A package is built only when other parts exist. The owner's MOVE and BOM behaviours
            // are set to All.
            if (handlesList.Count > 0)
            {
                magiCADUtils.SetPackageList(ElementComponent, handlesList);

                //Set package behaviour
                magiCADUtils.SetPartAttribute<string>(ElementComponent, "/Part/Package/Behaviour/MOVE", "All");
                magiCADUtils.SetPartAttribute<string>(ElementComponent, "/Part/Package/Behaviour/BOM", "All");
            }

            // The owner is added after packaging so that the jiggler moves it along with every
            // other part.
            handlesList.Add(ElementComponent);

            // Jiggle the elments
            Point3D positionElement = magiCADUtils.GetPartAttribute<Point3D>(jiggledComponent, "/part/position/wcs");
            JigglerUtils.JigglingResult result = JigglerUtils.Jigg(handlesList, positionElement);

            // On failure, every part created here is erased and the method returns false.
            if (result != JigglerUtils.JigglingResult.JIGGLING_RESULT_SUCCESS)
            {
                magiCADUtils.ErasePart(handlesList);
                return false;
            }

            return true;
        }

        public override void UpdateElement()
        {
            
            // This rewrites only the part at mACADHandle: first the serialized object in its
            // XData, then the parameters chosen by mIsConnectElement from the stored mLength and
            // mIsOnFloor.
            GeneralSettings.GetInstance().ValidateMagiCADSettings();
            MagiComUtils magiCADUtils = MagiComUtils.GetMagiComUtilsInstance();

            XDataUtils.SetXData(mACADHandle, AppConstants.XDataApplicationName, AppConstants.XDataVariableName,
                                                ApplicationSelializer.Serialize<VerticalElement>(this));

            magiCADUtils.SetPartAttribute<string>(mACADHandle, "/Part/Geometry/Source[0]/QModel/Params", mIsConnectElement ? GenerateQModelParamsConnectElement() :
                                                                                            GenerateQModelParams(mLength, mIsOnFloor));
        }
        #endregion
    }
}
