/*
 * Describes a corner piece, inward or outward according to the constructor flag, whose length is
 * kept equal to its depth plus a fixed extra. CreateElement builds a part from a QModel file
 * chosen by corner kind and a parameter string from GenerateQModelParams. It then hands the part
 * to JigglerUtils and erases it unless that returns success. UpdateElement rewrites the XData and
 * the same parameter string on an existing handle.
 */
using System;
using System.Text;
using System.Runtime.Serialization;
using System.Windows.Media.Media3D;
using Welvidor.ACADUtils;

namespace Zenrobex.BusinessLogic.Models
{
  [Serializable]
  [DataContract]
  public class CornerElement : ZenrobexElement
  {
    /// <summary>
    /// The base constructor has already copied Depth from GeneralSettings, so the length is derived
    /// from that depth here; with the default settings depth of 210 it becomes 210 plus
    /// AppConstants.CornerElementAdditionalLength.
    /// </summary>
    public CornerElement(bool IsCornerIn) : base(IsCornerIn ? ProductTypes.CornerInElement : ProductTypes.CornerOutElement)
    {
      mLength = (mDepth + AppConstants.CornerElementAdditionalLength);
    }

    /// <summary>
    /// Width and depth are cast to int, so fractions are dropped (350.7 is written as 350), while
    /// length is written as a double; A is ELEMENT_DIAGONAL_SIZE, whose initial value is 45.
    /// </summary>
    private String GenerateQModelParams()
    {
      StringBuilder retVal = new StringBuilder();
      retVal.AppendFormat("W={0};H={1};L={2};A={3};", (int)mWidth, (int)mDepth, mLength, ELEMENT_DIAGONAL_SIZE);

      return retVal.ToString();
    }

    public override double Depth
    {
      get { return mDepth; }
      // Setting depth also recomputes the length so the two stay in step; a value set directly
      // through the base Length property holds only until Depth is set again.
      set
      {
        mDepth = value;
        mLength = (mDepth + AppConstants.CornerElementAdditionalLength);
      }
    }

    public override bool CreateElement()
    {
      // Throws before anything is created if the drawing's project or the saved heating system no
      // longer match the settings.
      GeneralSettings.GetInstance().ValidateMagiCADSettings();

      // Create new element
      MagiComUtils magiCADUtils = MagiComUtils.GetMagiComUtilsInstance();

      // An empty handle with a /dwg path reads a drawing-level value; the floor's Z is added to
      // RoomHeight, so floor Z 3000 and RoomHeight 2800 put the part at Z 5800.
      Point3D roomPosition = magiCADUtils.GetPartAttribute<Point3D>("", "/dwg/floor/position/wcs");

      MagiCADObject createObject = new MagiCADObject(
          GeneralSettings.GetInstance().SystemID,
          "MEC" + (this.mProductType == ProductTypes.CornerInElement ? "I" : "O"),
          ApplicationSelializer.Serialize(this),
          new Point3D(0, 0, GeneralSettings.GetInstance().RoomHeight + roomPosition.Z),
          ACADUtils.TransformByUCS(new Vector3D(1, 0, 0)),
          new Vector3D(0, 0, 1),
          AppConstants.GetQmodelFilePath(this.mProductType == ProductTypes.CornerInElement ? "zenrobex_corner_in_elem_001.qmd" : "zenrobex_corner_out_elem_001.qmd"),
          GenerateQModelParams());

      createObject.CreateObject();

      // The new handle goes into a list because both Jigg and ErasePart take an AcadHandlesList.
      AcadHandlesList list = new AcadHandlesList(createObject.ACADHandle);

      Point3D partPosition = magiCADUtils.GetPartAttribute<Point3D>(createObject.ACADHandle, "/part/position/wcs");

      JigglerUtils.JigglingResult result = JigglerUtils.Jigg(list, partPosition);
      // Any result other than success erases the part just created, so no unplaced element stays
      // in the drawing.
      if ( result != JigglerUtils.JigglingResult.JIGGLING_RESULT_SUCCESS )
      {
        magiCADUtils.ErasePart(list);
        return false;
      }

      return true;
    }

    /// <summary>
    /// Needs ACADHandle to point at an existing part; the serialized element is written to XData
    /// first, then the parameter string built from the current width, depth and length.
    /// </summary>
    public override void UpdateElement()
    {
      GeneralSettings.GetInstance().ValidateMagiCADSettings();
      MagiComUtils magiCADUtils = MagiComUtils.GetMagiComUtilsInstance();
      // Update XData
      XDataUtils.SetXData(mACADHandle, AppConstants.XDataApplicationName, AppConstants.XDataVariableName, ApplicationSelializer.Serialize(this));
      // Update QModel parameters, that will also update geometry
      magiCADUtils.SetPartAttribute(this.mACADHandle, "/Part/Geometry/Source[0]/QModel/Params", GenerateQModelParams());
    }

  }
}
