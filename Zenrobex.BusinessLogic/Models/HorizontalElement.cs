using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Runtime.Serialization;
using System.Windows.Media.Media3D;
using Welvidor.Utils;
using Welvidor.ACADUtils;
using System.Runtime.Serialization.Json;
using ApplicationException = Welvidor.Utils.ApplicationException;

namespace Zenrobex.BusinessLogic.Models
{
    [Serializable]
    [DataContract]
    public class HorizontalElement : ZenrobexElement
    {
        #region Constructors

        /// <summary>
        /// Default constructor - all properties get their default values.
        /// </summary>
        public HorizontalElement()
            : base(ProductTypes.HorizontalElement)
        {
            mLength = 0.0;
            mElectricDevice = false;
        }
        #endregion

        #region Private fields
        [DataMember]
        protected bool mElectricDevice;

        private bool mCancelled;
        #endregion

        #region Properties


        /// <summary>
        /// Gets or sets the value indicating whether there are electric installations on
        /// horizontal element.
        /// Is <code>true</code> in case of existing installations, otherwise <code>false</code>.
        /// </summary>
        public bool ElectricDevice
        {
            get { return mElectricDevice; }
            set { mElectricDevice = value; }
        }

        #endregion
        #region Create element methods

        /// <summary>
        /// Gets the parameters string for current element's QModel.
        /// </summary>
        /// <param name="width">Element width</param>
        /// <param name="depth">Element depth</param>
        /// <param name="length">Element length</param>
        /// <returns>Parameters string.</returns>
        private string GenerateQModelParams(double width, double depth, double length)
        {
            StringBuilder s = new StringBuilder();
            // E is written as 1 or 0 from mElectricDevice. W, H and L come from the arguments, so
            // each call can describe a different piece length.
            s.AppendFormat("W={0};H={1};L={2};E={3};A={4};",
                width,
                depth,
                length,
                (this.mElectricDevice) ? 1 : 0, ELEMENT_DIAGONAL_SIZE
                );

            return s.ToString();
        }
		
		/// <summary>
        /// Creates horizontal element with given parameters.
        /// Element gets placed in <code>Position</code>, and its direction, normal and length depend on 
        /// selected start and end points.
		/// </summary>
        public bool CreateElement(bool isFreePositioning)
        {
            // The MagiCAD settings are checked before any prompt, so a bad setup stops the command
            // before the user is asked to pick anything.
            GeneralSettings.GetInstance().ValidateMagiCADSettings();


            // A cancel request from CancelCreation is used up once. The flag is reset so the next
            // call runs normally.
            if (this.mCancelled)
            {
                this.mCancelled = false;
                return false;
            }

            Point3D pos;
            Vector3D dir, nor;
            double width, depth, length;

            // When the user aborts the prompts or the picked pair is rejected, no object is
            // created and false is returned.
            if (!GetHorizontalElementParams(isFreePositioning, out pos, out dir, out nor, out width, out depth, out length))
            {
                this.mCancelled = false;
                return false;
            }

            try
            {

                // The run is cut into standard pieces of 2450. Floor counts only the full pieces;
                // the remainder is handled below.
                int numOfElements= (int)Math.Floor(length / AppConstants.MaxElementLength);
                int elementTypePar = 0;
                double lastElementPar = 0;
                if (numOfElements == 0)
                {
                    // A run shorter than 2450 is not split, so it becomes one piece of the full
                    // input length. For example, 2000 gives one piece of 2000.
                    numOfElements = 1; //input shorter than one full element makes a single element.
                }
                // A remainder exists only when the length is strictly greater than the full
                // pieces. An exact multiple such as 4900 stays at two pieces of 2450.
                if (length > numOfElements * AppConstants.MaxElementLength)
                {
                    // The remainder is always above 0 here and below 2450, except when
                    // numOfElements was raised from 0 to 1. That case cannot reach this line,
                    // because such a length is not greater than 2450.
                    lastElementPar = length - AppConstants.MaxElementLength * numOfElements;

                    // A remainder over 1200 is split into two halves placed at both ends. For
                    // example, 6500 gives 2 full pieces with 1600 left, so 4 pieces: 800, 2450,
                    // 2450, 800. A remainder of 1200 or less becomes one extra piece at the end.
                    // For example, 6000 gives 2450, 2450, 1100.
                    if(lastElementPar > 1200.0)
                    {
                        elementTypePar = 2;//type 2: remainder split between first and last element, type 1: remainder as last element, type 0: only full elements
                        numOfElements += 2;
                    }
                    else
                    {
                        elementTypePar = 1;
                        numOfElements++;
                    }
                   
                }
                // The array size must match numOfElements after the remainder pieces have been
                // added, because every slot is filled below.
                double[] elementsLengths = new double[numOfElements];//Declare element array
               
                if (elementTypePar > 0)//if not only full elements are needed
                {
                    for (int i = 0; i < numOfElements; i++)
                    {
                        // if type is 2 and i==0 or i==last element then element
                        //is with length L/2, where L is remainder after division by full element length (2450)
                        if (elementTypePar == 2 && (i == 0 || i == numOfElements - 1))
                        {
                            elementsLengths[i] = lastElementPar / 2;//Element length will be half of last remainder
                        }
                        else if (elementTypePar == 1 && i == numOfElements - 1)//If type is 1
                        {
                            elementsLengths[i] = lastElementPar;//If type is only 1, then only last element will be different and it will be with length of remainder
                        }
                        else
                        {
                            elementsLengths[i] = AppConstants.MaxElementLength;//Else, element's length will be full length
                        }
                    }
                }
                else if (numOfElements == 1)//If only one element is needed
                {
                    // With type 0 and a single slot, the length is at most 2450, so the real
                    // length is kept instead of a full piece.
                    elementsLengths[0] = length;//element length will be just original length
                }
                else//if all other conditions are false, it means that all elements will have full element length
                {
                    for (int i = 0; i < numOfElements; i++)
                    {
                        elementsLengths[i] = AppConstants.MaxElementLength;
                    }
                }

                MagiComUtils magiCADUtils = MagiComUtils.GetMagiComUtilsInstance();
				
				// Element positions are relative to the floor. The floor's WCS Z is added so the
				// pieces sit at the correct absolute height.
				Point3D floorPos = magiCADUtils.GetPartAttribute<Point3D>(
                    "", "/dwg/floor/position/wcs");
                Point3D currentPos = pos;//start point
                currentPos.Z += floorPos.Z;

                string packageRootHandle = string.Empty;

                AcadHandlesList list = new AcadHandlesList();

                // Each piece is serialized with its own length. mLength must be set before the
                // object is built, so the stored data and the model parameters both describe that
                // piece and not the whole run.
                foreach (double e in elementsLengths)
                {
                    length = e;
                    this.mLength = length;
                    MagiCADObject obj = new MagiCADObject(GeneralSettings.GetInstance().SystemID,
                       "MEHR",
                       ApplicationSelializer.Serialize(this),
                       currentPos,
                       dir,
                       nor,
                       AppConstants.GetQmodelFilePath("zenrobex_horiz_001.qmd"),
                       GenerateQModelParams(width, depth, length)
                       );
                    
                    // The first piece created becomes the package root, and every later handle is
                    // collected as a member. An empty handle marks that no root exists yet.
                    obj.CreateObject();
                    if (string.Empty == packageRootHandle)
                        packageRootHandle = obj.ACADHandle;
                    else
                        list.Add(obj.ACADHandle);
                    
                    // The next piece starts where this one ends. This relies on dir being a unit
                    // vector, so moving by e*dir advances exactly e.
                    currentPos = ACADUtils.MovePointByVector(currentPos, e * dir);

                }

                // A package is made only when there are at least two pieces. A single piece stays
                // a plain object with no package list or package behaviour.
                if (list.Count > 0)
                {
                    magiCADUtils.SetPackageList(packageRootHandle, list);
                    // MOVE and BOM set to All make the pieces move and count as one unit through
                    // the root handle.
                    magiCADUtils.SetPartAttribute<string>(packageRootHandle, "/Part/Package/Behaviour/MOVE", "All");
                    magiCADUtils.SetPartAttribute<string>(packageRootHandle, "/Part/Package/Behaviour/BOM", "All");
                }
            }
            catch (Exception ex)
            {
                // Only the message is carried into the application exception.
                throw new ApplicationException(ex.Message);
            }

            return true;
        }

        /// <summary>
        /// Gets the Element for Alignment needed.
        /// </summary>
        /// <param name="elementInfo">Selected element info as a output parameter</param>
        /// <returns></returns>
        private bool SelectElement(ref ElementInfo elementInfo)
        {
            // Select Corner of Connection Element
            SelectorRetVal result = SelectorRetVal.Error;
            // Picking is repeated while nothing was picked and the result is Error. A cancel ends
            // the loop and returns false.
            while (null == elementInfo.elem && SelectorRetVal.Error == result)
                elementInfo.elem = ElementsSelector.SelectZenrobexElement("Choose element (Corner or Connect) from where to start drawing the horizontal element:", ref result);

            if (result == SelectorRetVal.Cancelled)
                return false;

            AcadHandlesList partList = MagiComUtils.GetMagiComUtilsInstance().GetPackageList(elementInfo.elem.ACADHandle);
            // If the pick belongs to a package of exactly one part, that part is used instead,
            // rebuilt from its Zenrobex xdata with its own handle. Empty xdata keeps the original
            // pick.
            if (1 == partList.Count)
            {
                IList<string> list = partList.GetHandlesList();
                string handle = list[0];
                string xdataString = XDataUtils.GetXData(handle, AppConstants.XDataApplicationName, AppConstants.XDataVariableName);
                if (xdataString.Length > 0)
                {
                    ZenrobexElement tempElement = ApplicationSelializer.DeSerialize(xdataString);
                    tempElement.ACADHandle = handle;
                    elementInfo.elem = tempElement;
                }
            }
            return true;
        }

        /// <summary>
        /// Gets the parameters needed for drawing the horizontal element.
        /// </summary>
        /// <param name="pos">Positions as an output parameter</param>
        /// <param name="dir">Direction as an output parameter</param>
        /// <param name="nor">Normal as an output parameter</param>
        /// <param name="width">Width as an output parameter</param>
        /// <param name="depth">Depth as an output parameter</param>
        /// <param name="length">Length as an output parameter</param>
        /// <returns>Truth if all params are good.</returns>
        private bool GetHorizontalElementParams (bool isFreePositioning,
            out Point3D pos, 
            out Vector3D dir, 
            out Vector3D nor,
            out double width,
            out double depth,
            out double length)
        {
            // These defaults are what the out values hold if the prompts are left early through a
            // return false.
            pos = new Point3D(0.0, 0.0, GeneralSettings.GetInstance().RoomHeight);
            dir = new Vector3D(1.0, 0.0, 0.0);
            nor = new Vector3D(0.0, 0.0, 1.0);
            width = this.mWidth;
            depth = this.mDepth;
            length = MeasureAssistant.RoundDimensionToNextCm(4000);

            try
            {
                if (isFreePositioning)
                {

                    Point3D start = new Point3D();
                    // MeasureDistance returns the start point and the vector from start to end in
                    // dir. Its length is read before normalizing, because after that call it is 1.
                    if (!ACADUtils.MeasureDistance("Specify START and END POINT for horizontal element:", ref start, ref dir))
                        return false;

                    pos = start;

                    length = dir.Length;
                    Point3D end = ACADUtils.MovePointByVector(start, dir);
                    dir.Normalize();

                    // Both ends and the position are forced to the room height, so the helper
                    // line, the side test and the element all lie in one horizontal plane.
                    start.Z = GeneralSettings.GetInstance().RoomHeight;
                    end.Z = GeneralSettings.GetInstance().RoomHeight;
                    pos.Z = GeneralSettings.GetInstance().RoomHeight;

                    // A temporary line shows the picked segment while the user clicks the front
                    // side. It is removed again once the direction is fixed.
                    string handle = ACADUtils.AddLine(start, end);

                    Point3D pointOnSurface = ACADUtils.AcquirePoint("Show the front side of the element by clicking on that side of the line.");
                    pointOnSurface.Z = GeneralSettings.GetInstance().RoomHeight;

                    Point3D p = new Point3D(start.X, start.Y, 0);

                    // The sign of the distance tells which side of the line was clicked. A
                    // positive value means the element must run from the other end, so the start
                    // moves to the end and the direction is reversed.
                    double distance = MeasureAssistant.GetDistanceFromSurface(pointOnSurface, p, start, end);

                    if (distance > 0)
                    {
                        // Moving startPoint to the end and changing direction vector so it points in good direction. 
                        pos = ACADUtils.MovePointByVector(pos, length * dir);
                        dir = dir * (-1);
                    }

                    // Position and direction are converted to WCS only after the side flip,
                    // because the flip uses the points as they were picked.
                    pos = ACADUtils.TransformPointToWCS(pos);

                    dir = ACADUtils.TransformVectorToWCS(dir);

                    ACADUtils.RemoveObject(handle);
                }
                else
                {
                    // Select CornerOut/CornerIn/ConnectElement
                    ElementInfo firstElementInfo = new ElementInfo();
                    // Select CornerOut/CornerIn/ConnectElement
                    ElementInfo secondElementInfo = new ElementInfo();
                    // Start, End of HorizontalElement
                    HorizontalCreateParams horParams = new HorizontalCreateParams();


                    if (!SelectElement(ref firstElementInfo))
                        return false;
                    if (!SelectElement(ref secondElementInfo))
                        return false;

                    // Selecting an existing horizontal element, as either pick, ends the command
                    // without creating anything.
                    if (firstElementInfo.elem.ProductType == ProductTypes.HorizontalElement ||
                        secondElementInfo.elem.ProductType == ProductTypes.HorizontalElement)
                        return false;

                    // Position, direction and normal are read from the drawing after the pair has
                    // been accepted. The CalculateParams methods depend on these values.
                    ReadElementInformation(ref firstElementInfo);
                    ReadElementInformation(ref secondElementInfo);

                    // A VerticalElement gives its connect width and depth. Any other first pick
                    // gives its own width and depth to the new element.
                    if (firstElementInfo.elem.ProductType == ProductTypes.VerticalElement)
                    {
                        width = (firstElementInfo.elem as VerticalElement).ConnectElementWidth;
                        depth = (firstElementInfo.elem as VerticalElement).ConnectElementDepth;
                    }
                    else
                    {
                        width = firstElementInfo.elem.Width;
                        depth = firstElementInfo.elem.Depth;
                    }

                    // These start and end points are only defaults. Each CalculateParams method
                    // overwrites the ones it needs, and some methods read them before changing
                    // them.
                    horParams.pointStart = firstElementInfo.position;
                    horParams.pointEnd = secondElementInfo.position;

                    bool result = true;

                    // Pairs are matched by product type in both orders. CornerInElement pairs go
                    // to the methods named CorIN, and any combination not listed falls through to
                    // CalculateParamsCorINCorIN.
                    if (ProductTypes.CornerInElement == firstElementInfo.elem.ProductType &&
                        ProductTypes.CornerOutElement == secondElementInfo.elem.ProductType)
                    {
                        result = CalculateParamsCorINCorOUT(ref horParams,
                            firstElementInfo, secondElementInfo);
                    }
                    else if (ProductTypes.CornerInElement == secondElementInfo.elem.ProductType &&
                        ProductTypes.CornerOutElement == firstElementInfo.elem.ProductType)
                    {
                        result = CalculateParamsCorOUTCorIN(ref horParams,
                            firstElementInfo, secondElementInfo);
                    }
                    else if (ProductTypes.CornerOutElement == secondElementInfo.elem.ProductType &&
                        ProductTypes.CornerOutElement == firstElementInfo.elem.ProductType)
                    {
                        result = CalculateParamsCorOUTCorOUT(ref horParams,
                            firstElementInfo, secondElementInfo);
                    }
                    else if (ProductTypes.CornerInElement == firstElementInfo.elem.ProductType &&
                        ProductTypes.VerticalElement == secondElementInfo.elem.ProductType)
                    {
                        result = CalculateParamsCorINCon(ref horParams,
                            firstElementInfo, secondElementInfo);
                    }
                    else if (ProductTypes.VerticalElement == firstElementInfo.elem.ProductType &&
                        ProductTypes.CornerInElement == secondElementInfo.elem.ProductType)
                    {
                        result = CalculateParamsConCorIN(ref horParams,
                            firstElementInfo, secondElementInfo);
                    }
                    else if (ProductTypes.VerticalElement == firstElementInfo.elem.ProductType &&
                        ProductTypes.CornerOutElement == secondElementInfo.elem.ProductType)
                    {
                        result = CalculateParamsConCorOUT(ref horParams,
                            firstElementInfo, secondElementInfo);
                    }
                    else if (ProductTypes.CornerOutElement == firstElementInfo.elem.ProductType &&
                        ProductTypes.VerticalElement == secondElementInfo.elem.ProductType)
                    {
                        result = CalculateParamsCorOUTCon(ref horParams,
                            firstElementInfo, secondElementInfo);
                    }
                    else
                    {
                        result = CalculateParamsCorINCorIN(ref horParams,
                            firstElementInfo, secondElementInfo);
                    }

                    if (result)
                    {
                        //Check if, by any chance, the angle is off
                        double angle = ACADUtils.GetAngle(firstElementInfo.direction, secondElementInfo.direction);
                        angle = MeasureAssistant.RadianToDegree(angle);
                        // Only directions within 1 degree of 0, 90 or 180 degrees are accepted.
                        // Any other angle raises an exception that shows the measured angle.
                        if (((angle < 1.0) && (angle > -1.0)) || (((angle > 89.0) && (angle < 91.0))) || ((angle > 179.0) && (angle < 181)))
                        {
                            // The length is the straight distance between the computed start and
                            // end points, and the element follows the first element's normal.
                            Vector3D endVector = new Vector3D(horParams.pointEnd.X - horParams.pointStart.X,
                                horParams.pointEnd.Y - horParams.pointStart.Y, horParams.pointEnd.Z - horParams.pointStart.Z);
                            double lengthDiagonal = endVector.Length;
                            length = lengthDiagonal;
                            pos = horParams.pointStart;
                            dir = horParams.dir;
                            nor = firstElementInfo.normal;
                        }
                        else { throw new ApplicationException("Incorrect angle between selected elements. Please make sure that elements are aligned properly. Current angle:" + angle); }
                    }
                    else
                    {
                        throw new ApplicationException("Proper connection points for horizontal element could not be determined, please make sure that elements are properly aligned.");
                    }
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException(ex.Message);
            }

            return true;
        }

        #region Position Calculations
        /// <summary>
        /// Gets the Horizontal Element parameters if CornerIn and CornerIn.
        /// </summary>
        /// <param name="parameters">Start, end and direction of the horizontal element</param>
        /// <param name="eFirstInfo">First selected element</param>
        /// <param name="eSecondInfo">Second selected element</param>
        private bool CalculateParamsCorINCorIN(ref HorizontalCreateParams parameters,
            ElementInfo eFirstInfo, ElementInfo eSecondInfo)
        {
            #region Parallel Corner-In and Corner-In
            // Exceptional parallel case
            if (CompareVectors(eFirstInfo.direction, eSecondInfo.direction))
            {
                // Elements facing the same rounded direction give no start/end pair, so the caller
                // reports an alignment error.
                return false;
            }
            // End point of second element is in direction of first element
            if (IsEndPointInDirection(eFirstInfo.position, eFirstInfo.direction, eSecondInfo.position))
            {
                parameters.dir = eFirstInfo.direction;
                parameters.pointStart = MovePointByLength(eFirstInfo.position,
                    parameters.dir, eFirstInfo.elem.Length);

                parameters.pointEnd = ACADUtils.MovePointByVector(
                    eSecondInfo.position,
                    -1.0 * eSecondInfo.elem.Length * parameters.dir);

                return true;
            }
            // End point of second element is in orthogonal direction on first element
            Vector3D vOrto = ACADUtils.RotateVector(eFirstInfo.direction,
                MeasureAssistant.ToRadians(-90));
            if (IsEndPointInDirection(eFirstInfo.position, vOrto, eSecondInfo.position))
            {
                parameters.dir = eSecondInfo.direction;

                // This assignment is overwritten on the next line.
                parameters.pointEnd = parameters.pointStart;

                parameters.pointEnd = ACADUtils.MovePointByVector(
                    eFirstInfo.position,
                    -1.0 * eFirstInfo.elem.Length * parameters.dir);

                parameters.pointStart = MovePointByLength(eSecondInfo.position,
                    parameters.dir, eSecondInfo.elem.Length);

                return true;
            }
            return false;
            #endregion
        }
        /// <summary>
        /// Gets the Horizontal Element parameters if CornerIn and CornerOut.
        /// </summary>
        /// <param name="parameters">Start, end and direction of the horizontal element</param>
        /// <param name="eFirstInfo">First selected element</param>
        /// <param name="eSecondInfo">Second selected element</param>
        private bool CalculateParamsCorINCorOUT(ref HorizontalCreateParams parameters,
            ElementInfo eFirstInfo, ElementInfo eSecondInfo)
        {
            #region Parallel Corner-In and Corner-Out
            /// <summary>
            /// End point of second element is end of orthogonal element on first
            /// <summary>
            Vector3D vert = ACADUtils.RotateVector(eSecondInfo.direction,
                MeasureAssistant.ToRadians(-90));
            Point3D a = ACADUtils.MovePointByVector(eSecondInfo.position,
                eSecondInfo.elem.Depth * vert);
            if (IsEndPointInDirection(eFirstInfo.position, eFirstInfo.direction, a))
            {
                parameters.dir = eFirstInfo.direction;
                parameters.pointStart = ACADUtils.MovePointByVector(eFirstInfo.position,
                    eFirstInfo.elem.Length * parameters.dir);
                parameters.pointEnd = ACADUtils.MovePointByVector(a,
                    eSecondInfo.elem.Length * eSecondInfo.direction);
                return true;
            }
            /// <summary>
            /// End point of second element is outside start point on first
            /// <summary>
            a = ACADUtils.MovePointByVector(eSecondInfo.position,
                eSecondInfo.elem.Depth * eSecondInfo.direction);
            vert = ACADUtils.RotateVector(eFirstInfo.direction,
                MeasureAssistant.ToRadians(-90));
            if (IsEndPointInDirection(eFirstInfo.position, vert, a))
            {
                parameters.dir = -1.0 * vert;
                parameters.pointStart = ACADUtils.MovePointByVector(a,
                    eSecondInfo.elem.Length * parameters.dir);
                parameters.pointEnd = ACADUtils.MovePointByVector(eFirstInfo.position,
                    eFirstInfo.elem.Length * vert);
                return true;
            }
            return false;
            #endregion
        }
        /// <summary>
        /// Gets the Horizontal Element parameters if CornerOut and CornerIn.
        /// </summary>
        /// <param name="parameters">Start, end and direction of the horizontal element</param>
        /// <param name="eFirstInfo">First selected element</param>
        /// <param name="eSecondInfo">Second selected element</param>
        private bool CalculateParamsCorOUTCorIN(ref HorizontalCreateParams parameters,
            ElementInfo eFirstInfo, ElementInfo eSecondInfo)
        {
            #region Parallel Corner-Out and Corner-In
            /// <summary>
            /// End point of second element is end of orthogonal element on first
            /// <summary>
            Point3D a = ACADUtils.MovePointByVector(eFirstInfo.position,
                eFirstInfo.elem.Depth * eFirstInfo.direction);
            Vector3D vert = ACADUtils.RotateVector(eFirstInfo.direction,
                MeasureAssistant.ToRadians(-90));
            if (IsEndPointInDirection(a, vert, eSecondInfo.position))
            {
                parameters.dir = vert;
                parameters.pointStart = ACADUtils.MovePointByVector(a,
                    eFirstInfo.elem.Length * vert);

                vert = ACADUtils.RotateVector(eSecondInfo.direction,
                    MeasureAssistant.ToRadians(-90));
                parameters.pointEnd = ACADUtils.MovePointByVector(eSecondInfo.position,
                    eSecondInfo.elem.Length * vert);
                return true;
            }
            /// <summary>
            /// End point of second element is outside start point on first
            /// <summary>
            vert = ACADUtils.RotateVector(eFirstInfo.direction,
                MeasureAssistant.ToRadians(-90));
            a = ACADUtils.MovePointByVector(eFirstInfo.position,
                eFirstInfo.elem.Depth * vert);
            if (IsEndPointInDirection(a, eFirstInfo.direction, eSecondInfo.position))
            {
                parameters.dir = eSecondInfo.direction;
                parameters.pointStart = ACADUtils.MovePointByVector(eSecondInfo.position,
                    eSecondInfo.elem.Length * parameters.dir);
                parameters.pointEnd = ACADUtils.MovePointByVector(a,
                    eFirstInfo.elem.Length * eFirstInfo.direction);
                return true;
            }

            return false;
            #endregion
        }
        /// <summary>
        /// Gets the Horizontal Element parameters if CornerOut and CornerOut.
        /// </summary>
        /// <param name="parameters">Start, end and direction of the horizontal element</param>
        /// <param name="eFirstInfo">First selected element</param>
        /// <param name="eSecondInfo">Second selected element</param>
        private bool CalculateParamsCorOUTCorOUT(ref HorizontalCreateParams parameters,
            ElementInfo eFirstInfo, ElementInfo eSecondInfo)
        {

                // Parallel CornerOut and CornerOut
                if (CompareVectors(eFirstInfo.direction, eSecondInfo.direction))
                {
                    return false;
                }
                // End point of second element is in direction of first element
                if (IsEndPointInDirection(eFirstInfo.position, eFirstInfo.direction, eSecondInfo.position))
                {
                    Point3D a = ACADUtils.MovePointByVector(eSecondInfo.position,
                        eSecondInfo.elem.Depth * eSecondInfo.direction);
                    parameters.pointStart = ACADUtils.MovePointByVector(a,
                        -1.0 * eSecondInfo.elem.Length * eFirstInfo.direction);

                    parameters.dir = -1.0 * eFirstInfo.direction;

                    Vector3D vert = ACADUtils.RotateVector(eFirstInfo.direction, MeasureAssistant.ToRadians(-90));
                    a = ACADUtils.MovePointByVector(eFirstInfo.position, eFirstInfo.elem.Depth * vert);
                    parameters.pointEnd = ACADUtils.MovePointByVector(a,
                        eFirstInfo.elem.Length * eFirstInfo.direction);
                    return true;
                }
                Vector3D vOrto = ACADUtils.RotateVector(eFirstInfo.direction,
                    MeasureAssistant.ToRadians(-90));
                if (IsEndPointInDirection(eFirstInfo.position, vOrto, eSecondInfo.position))
                {
                    Point3D a = ACADUtils.MovePointByVector(eFirstInfo.position,
                        eFirstInfo.elem.Depth * eFirstInfo.direction);
                    parameters.pointStart = ACADUtils.MovePointByVector(a,
                        eFirstInfo.elem.Length * vOrto);

                    parameters.dir = vOrto;

                    vOrto = ACADUtils.RotateVector(eSecondInfo.direction,
                        MeasureAssistant.ToRadians(-90));
                    a = ACADUtils.MovePointByVector(eSecondInfo.position,
                        eSecondInfo.elem.Depth * vOrto);
                    parameters.pointEnd = ACADUtils.MovePointByVector(a,
                        eSecondInfo.elem.Length * eSecondInfo.direction);
                    return true;
                }
                return false;
        }
        /// <summary>
        /// Gets the Horizontal Element parameters if CornerIn and Connection.
        /// </summary>
        /// <param name="parameters">Start, end and direction of the horizontal element</param>
        /// <param name="eFirstInfo">First selected element</param>
        /// <param name="eSecondInfo">Second selected element</param>
        private bool CalculateParamsCorINCon(ref HorizontalCreateParams parameters,
            ElementInfo eFirstInfo, ElementInfo eSecondInfo)
        {
            #region Parallel Corner-In and Connect
            /// <summary>
            /// End point of second element is end of orthogonal element on first
            /// <summary>
            if (IsEndPointInDirection(eFirstInfo.position, eFirstInfo.direction, eSecondInfo.position))
            {
                parameters.dir = eFirstInfo.direction;
                // It needs to be moved that much so it would be more stylish
                parameters.pointStart = MovePointByLength(eFirstInfo.position,
                    parameters.dir, eFirstInfo.elem.Length);
                // This starts from pointEnd as it was set before the call, which is the second
                // element's position, and steps back half the connect length.
                parameters.pointEnd = ACADUtils.MovePointByVector(parameters.pointEnd,
                    -1.0 * ((eSecondInfo.elem as VerticalElement).ConnectElementLength / 2.0) * parameters.dir);

                return true;
            }
            // End point of second element is in orthogonal direction on first element
            Vector3D vOrto = ACADUtils.RotateVector(eFirstInfo.direction,
                MeasureAssistant.ToRadians(-90));
            if (IsEndPointInDirection(eFirstInfo.position, vOrto, eSecondInfo.position))
            {
                parameters.dir = eSecondInfo.direction;

                // This starts from pointEnd as it was set before the call and moves half the
                // connect length along the second element's direction. pointEnd is replaced only
                // after this line.
                parameters.pointStart = ACADUtils.MovePointByVector(parameters.pointEnd,
                    (eSecondInfo.elem as VerticalElement).ConnectElementLength / 2.0 * parameters.dir);

                parameters.pointEnd = ACADUtils.MovePointByVector(
                    eFirstInfo.position,
                    -1.0 * eFirstInfo.elem.Length * parameters.dir);
                return true;
            }
            return false;
            #endregion
        }
        /// <summary>
        /// Gets the Horizontal Element parameters if Connection and CornerIn.
        /// </summary>
        /// <param name="parameters">Start, end and direction of the horizontal element</param>
        /// <param name="eFirstInfo">First selected element</param>
        /// <param name="eSecondInfo">Second selected element</param>
        private bool CalculateParamsConCorIN(ref HorizontalCreateParams parameters, 
            ElementInfo eFirstInfo, ElementInfo eSecondInfo)
        {
            #region Parallel Connection and Corner-In
            if (IsEndPointInDirection(eFirstInfo.position, eFirstInfo.direction, eSecondInfo.position))
            {
                parameters.dir = eFirstInfo.direction;

                // It needs to be moved that much so it would be more stylish
                parameters.pointStart = ACADUtils.MovePointByVector(
                    eFirstInfo.position, (eFirstInfo.elem as VerticalElement).ConnectElementLength / 2.0 * parameters.dir);

                parameters.pointEnd = ACADUtils.MovePointByVector(
                    eSecondInfo.position,
                    -1.0 * eSecondInfo.elem.Length * parameters.dir);

                return true;
            }

            // This covers a second element placed behind the first one along its own direction.
            // The direction is still the first element's direction.
            if (IsEndPointInDirection(eFirstInfo.position, -1.0 * eFirstInfo.direction, eSecondInfo.position))
            {
                parameters.dir = eFirstInfo.direction;

                parameters.pointStart = MovePointByLength(eSecondInfo.position,
                    parameters.dir, eSecondInfo.elem.Length);

                parameters.pointEnd = ACADUtils.MovePointByVector(
                    eFirstInfo.position,
                    -1.0 * (eFirstInfo.elem as VerticalElement).ConnectElementLength / 2.0 * parameters.dir);

                return true;

            }

            return false;
            #endregion
        }
        /// <summary>
        /// Gets the Horizontal Element parameters if CornerOut and Connection.
        /// </summary>
        /// <param name="parameters">Start, end and direction of the horizontal element</param>
        /// <param name="eFirstInfo">First selected element</param>
        /// <param name="eSecondInfo">Second selected element</param>
        private bool CalculateParamsCorOUTCon(ref HorizontalCreateParams parameters,
            ElementInfo eFirstInfo, ElementInfo eSecondInfo)
        {
            #region Parallel CornerOut and Connect
            /// <summary>
            /// End point of second element is outside start point on first
            /// <summary>
            Vector3D vert = ACADUtils.RotateVector(eFirstInfo.direction,
                MeasureAssistant.ToRadians(-90));
            Point3D a = ACADUtils.MovePointByVector(eFirstInfo.position,
                eFirstInfo.elem.Depth * vert);
            
            if (IsEndPointInDirection(a, eFirstInfo.direction, eSecondInfo.position))
            {
                parameters.dir = eSecondInfo.direction;
                parameters.pointStart = ACADUtils.MovePointByVector(eSecondInfo.position,
                    (eSecondInfo.elem as VerticalElement).ConnectElementLength / 2.0 * parameters.dir);
                parameters.pointEnd = ACADUtils.MovePointByVector(
                    a,
                    eFirstInfo.elem.Length * eFirstInfo.direction);

                return true;
            }
            

            /// <summary>
            /// End point of second element is end of orthogonal element on first
            /// <summary>
            a = ACADUtils.MovePointByVector(
                eFirstInfo.position, eFirstInfo.elem.Depth * eFirstInfo.direction);

            vert = ACADUtils.RotateVector(eFirstInfo.direction,
                MeasureAssistant.ToRadians(-90));
            if (IsEndPointInDirection(a, vert, eSecondInfo.position))
            {
                parameters.dir = vert;

                parameters.pointStart = ACADUtils.MovePointByVector(a,
                    eFirstInfo.elem.Length * parameters.dir);

                parameters.pointEnd = ACADUtils.MovePointByVector(eSecondInfo.position,
                    -1.0 * (eSecondInfo.elem as VerticalElement).ConnectElementLength / 2.0 * parameters.dir);

                return true;
            }
            return false;
            #endregion
        }
        /// <summary>
        /// Gets the Horizontal Element parameters if Connection and CornerOut.
        /// </summary>
        /// <param name="parameters">Start, end and direction of the horizontal element</param>
        /// <param name="eFirstInfo">First selected element</param>
        /// <param name="eSecondInfo">Second selected element</param>
        private bool CalculateParamsConCorOUT(ref HorizontalCreateParams parameters,
            ElementInfo eFirstInfo, ElementInfo eSecondInfo)
        {
            #region Parallel Connection and CornerOut

            /// <summary>
            /// End point of second element is in direction of first element
            /// <summary>
            Vector3D vert = ACADUtils.RotateVector(eSecondInfo.direction,
                MeasureAssistant.ToRadians(-90));
            Point3D a = ACADUtils.MovePointByVector(eSecondInfo.position,
                eSecondInfo.elem.Depth * vert);
            if (IsEndPointInDirection(eFirstInfo.position, eFirstInfo.direction, a))
            {
                parameters.dir = eFirstInfo.direction;
                parameters.pointStart = ACADUtils.MovePointByVector(eFirstInfo.position,
                    0.5 * (eFirstInfo.elem as VerticalElement).ConnectElementLength * parameters.dir);
                parameters.pointEnd = ACADUtils.MovePointByVector(a,
                    eSecondInfo.elem.Length * eSecondInfo.direction);
                return true;
            }
            /// <summary>
            /// End point of second element is outside start point on first
            /// <summary>
            a = ACADUtils.MovePointByVector(eSecondInfo.position,
                eSecondInfo.elem.Depth * eSecondInfo.direction);
            if (IsEndPointInDirection(eFirstInfo.position, -1.0 * eFirstInfo.direction, a))
            {
                vert = ACADUtils.RotateVector(eSecondInfo.direction,
                    MeasureAssistant.ToRadians(-90));
                parameters.dir = vert;

                parameters.pointStart = ACADUtils.MovePointByVector(a,
                    eSecondInfo.elem.Length * parameters.dir);
                parameters.pointEnd = ACADUtils.MovePointByVector(eFirstInfo.position,
                    -1.0 * (eFirstInfo.elem as VerticalElement).ConnectElementLength / 2.0 * eFirstInfo.direction);
                return true;
            }
            return false;
            #endregion
        }
        #endregion
        /// <summary>
        /// Checks if endPoint is currently on direction from startPoint.
        /// </summary>
        /// <param name="startPoint">Start point</param>
        /// <param name="startDirection">Start direction</param>
        /// <param name="endPoint">Another point to check if it's on the direction</param>
        /// <returns>Bool</returns>
        private bool IsEndPointInDirection(Point3D startPoint, Vector3D startDirection, Point3D endPoint)
        {
            // This assumes startDirection has length 1. The start point is moved by the full
            // distance to endPoint along that direction, and the test passes when the result lands
            // within 2 units of endPoint. So it checks that the point lies on the ray, not just on
            // the line through it.
            Vector3D v = new Vector3D(
                endPoint.X - startPoint.X,
                endPoint.Y - startPoint.Y,
                endPoint.Z - startPoint.Z);

            Vector3D v1 = (v.Length * startDirection);

            Point3D p2 = ACADUtils.MovePointByVector(startPoint, v1);
            if (ComparePoints(p2, endPoint))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Moves the currents point by specified length on direction
        /// </summary>
        /// <param name="position">Position</param>
        /// <param name="direction">Direction</param>
        /// <param name="length">Length</param>
        /// <returns>New moved point</returns>
        private Point3D MovePointByLength(Point3D position, Vector3D direction, double length)
        {
            Vector3D vector = length * direction;
            Point3D p = ACADUtils.MovePointByVector(position, vector);
            return p;
        }
        /// <summary>
        /// Reads the required element information
        /// </summary>
        /// <param name="eInfo">Current element</param>
        private void ReadElementInformation(ref ElementInfo eInfo)
        {
            if (null != eInfo.elem)
            {
                eInfo.position = MagiComUtils.GetMagiComUtilsInstance().GetPartAttribute<Point3D>(
                    eInfo.elem.ACADHandle, "/part/position/wcs");
                eInfo.direction = MagiComUtils.GetMagiComUtilsInstance().GetPartAttribute<Vector3D>(
                    eInfo.elem.ACADHandle, "/part/direction/wcs");
                eInfo.normal = MagiComUtils.GetMagiComUtilsInstance().GetPartAttribute<Vector3D>(
                eInfo.elem.ACADHandle, "/part/normal/wcs");
            }
        }
        /// <summary>
        /// Checks if two points are the same.
        /// </summary>
        /// <param name="point">First one</param>
        /// <param name="point2">Second one</param>
        /// <returns>Truth, if the are the same</returns>
        private bool ComparePoints(Point3D point, Point3D point2)
        {
            // Points count as equal when they are less than 2 drawing units apart.
            return ((point - point2).Length < 2);
        }
        /// <summary>
        /// Compares two vectors if there are currently the same.
        /// </summary>
        /// <param name="vector1">First one</param>
        /// <param name="vector2">Second one</param>
        /// <returns>Truth, if the are the same</returns>
        private bool CompareVectors(Vector3D vector1, Vector3D vector2)
        {
            // Components are rounded to whole numbers, so only the nearest axis direction is
            // compared. For example, (0.98, 0.1, 0) and (1, 0, 0) are equal, and so are (0.6, 0.6,
            // 0) and (1, 1, 0).
            int vX1 = (int)Math.Round(vector1.X);
            int vX2 = (int)Math.Round(vector2.X);
            int vY1 = (int)Math.Round(vector1.Y);
            int vY2 = (int)Math.Round(vector2.Y);
            int vZ1 = (int)Math.Round(vector1.Z);
            int vZ2 = (int)Math.Round(vector2.Z);
            // Along X axis
            if (vX1 != vX2)
                return false;
            if (vY1 != vY2)
                return false;
            if (vZ1 != vZ2)
                return false;

            return true;
        }

        #endregion

        /// <summary>
        /// Setting the flag before the command is cancelled makes the next CreateElement call
        /// return false once.
        /// </summary>
        public override void CancelCreation()
        {
            this.mCancelled = true;
            ACADUtils.CancelCommand();
        }
		
		        /// <summary>
        /// Updates the geometry element updating width, depth and length.
        /// </summary>
        public override void UpdateElement()
        {
            GeneralSettings.GetInstance().ValidateMagiCADSettings();
            // MagiCAD update of element, means new settings in xdata and reload model params, regardless of changes.
            MagiComUtils magiCADUtils = MagiComUtils.GetMagiComUtilsInstance();


            // Element is drawn but its height/depth/length has been changed. It needs to be changed
            // in drawing and in ACAD object's xdata.
            XDataUtils.SetXData(this.mACADHandle, AppConstants.XDataApplicationName, AppConstants.XDataVariableName,
                ApplicationSelializer.Serialize(this));


            // Only the QModel parameters are replaced. Position and direction stay as they are in
            // the drawing.
            magiCADUtils.SetPartAttribute<string>(this.mACADHandle,
                "/Part/Geometry/Source[0]/QModel/Params",
                GenerateQModelParams(this.mWidth, this.mDepth, this.mLength)
                );



        }
    }

}
