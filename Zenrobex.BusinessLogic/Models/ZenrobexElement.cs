/*
 * Base for placeable elements: it stores the product type and the dimensions and options
 * serialized into the part's XData. Derived types such as CornerElement override the virtual
 * CreateElement and UpdateElement to draw and refresh the part. A new element takes its starting
 * values from GeneralSettings.GetInstance(), so constructing one can read the settings file and
 * query the drawing.
 */
using System;
using System.Runtime.Serialization;
using System.Windows.Media.Media3D;
using Welvidor.ACADUtils;


namespace Zenrobex.BusinessLogic.Models
{
  [Serializable]
  [DataContract]
  public class ZenrobexElement
  {
    [DataMember]
    protected readonly ProductTypes mProductType;

    [DataMember]
    protected bool mElectricity;
    [DataMember]
    protected double mElectricityWidth;
    [DataMember]
    protected string mInsulationType;
    [DataMember]
    protected double mWidth;
    [DataMember]
    protected double mDepth;
    [DataMember]
    protected double mLength;
    [DataMember]
    protected bool mRoofInstallation;

    /// <summary>
    /// Not a [DataMember], so the handle is not part of the serialized XData; UpdateElement writes
    /// to this handle, so it must be set first.
    /// </summary>
    protected string mACADHandle = string.Empty;

    public ProductTypes ProductType
    {
      get { return mProductType; }
    }

    public string ACADHandle { get { return mACADHandle; } set { mACADHandle = value; } }

    public bool Electricity
    {
      get { return mElectricity; }
      set { mElectricity = value; }
    }

    public double ElectricityWidth
    {
      get { return mElectricityWidth; }
      set { mElectricityWidth = value; }
    }

    public string InsulationType
    {
      get { return mInsulationType; }
      set { mInsulationType = value; }
    }

    public double Width
    {
      get { return mWidth; }
      set { mWidth = value; }
    }

    public virtual double Depth
    {
      get { return mDepth; }
      set { mDepth = value; }
    }

    public double Length
    {
      get { return mLength; }
      set { mLength = value; }
    }

    public bool RoofInstallation
    {
      get { return mRoofInstallation; }
      set { mRoofInstallation = value; }
    }

    /// <summary>
    /// If GetInstance throws because settings cannot be read, the element is not constructed.
    /// Length is not set here; CornerElement derives it from depth.
    /// </summary>
    public ZenrobexElement(ProductTypes ProductType)
    {
      mProductType = ProductType;

      mElectricity = GeneralSettings.GetInstance().Electricity;
      mElectricityWidth = GeneralSettings.GetInstance().ElectricityWidth;
      mInsulationType = GeneralSettings.GetInstance().InsulationType;
      mWidth = GeneralSettings.GetInstance().Width;
      mDepth = GeneralSettings.GetInstance().Depth;
      mRoofInstallation = GeneralSettings.GetInstance().RoofInstallation;
    }

    /// <summary>
    /// Static and not readonly, so a change reaches every element; CornerElement sends it as the A
    /// parameter.
    /// </summary>
    protected static int ELEMENT_DIAGONAL_SIZE = 45;

    /// <summary>
    /// The base versions do nothing, and CreateElement reports success.
    /// </summary>
    public virtual bool CreateElement()
    {
      return true;
    }

    public virtual void UpdateElement()
    {
    }

    /// <summary>
    /// Shared by all element types, since it only delegates to JigglerUtils.CancelJiggling and uses
    /// no element state.
    /// </summary>
    public virtual void CancelCreation()
    {
      JigglerUtils.CancelJiggling();
    }

  }
}
