/*
 * Wraps a HorizontalElement and exposes its electrical-device flag. It fills the inputs either
 * from the general settings (Refresh) or from an existing element (UpdateAttributes). It also adds
 * a create method that passes a free-positioning flag through to the element.
 */
using Zenrobex.BusinessLogic;
using Zenrobex.BusinessLogic.Models;
using System;

namespace Zenrobex.UI.ViewModels
{
    using GeneralSettings = Zenrobex.BusinessLogic.Models.GeneralSettings;
    using HorizontalElement = Zenrobex.BusinessLogic.Models.HorizontalElement;

    public class HorizontalElementViewModel : ViewmodelBase
    {
        #region constructors

        public HorizontalElementViewModel()
        {
            mElement = new HorizontalElement();
        }

        #endregion

        #region properties

        /// <summary>
        /// True if module has a space for fixing an electrical device
        /// </summary>
        public bool ElectricDevice
        {
            // This cast expects mElement to be a HorizontalElement, and SetElement in the base
            // class accepts any ZenrobexElement.
            get { return ((HorizontalElement)mElement).ElectricDevice; }

            set
            {
                ((HorizontalElement)mElement).ElectricDevice = value;
                OnPropertyChanged("ElectricDevice");
            }
        }

        #endregion

        #region methods

        /// <summary>
        /// Sets width - width is measured and must be set
        /// </summary>
        /// <param name="width"></param>
        protected override void SetWidth(double width)
        {
            Width = width;
        }

        /// <summary>
        /// Sets depth - depth is measured and must be set
        /// </summary>
        /// <param name="depth"></param>
        protected override void SetDepth(double depth)
        {
            Depth = depth;
        }

        private HorizontalElement GetHorizontalElement()
        {
            return (HorizontalElement)mElement;
        }

        /// <summary>
        /// Refresh viewmodel - set current default parameters primary values
        /// </summary>
        public override void Refresh()
        {
            // Update controls in HorizontalElement window to the values from settings
            Width = GeneralSettings.GetInstance().Width;
            Depth = GeneralSettings.GetInstance().Depth;
            // Going through the Electricity setter also sets ElectricityControlsEnabled to the
            // same value.
            Electricity = GeneralSettings.GetInstance().Electricity;
            ElectricityWidth = GeneralSettings.GetInstance().ElectricityWidth;
            InsulationType = GeneralSettings.GetInstance().InsulationType;
            RoofInstallation = GeneralSettings.GetInstance().RoofInstallation;
        }

        /// <summary>
        /// The caption selects the mode. Insert switches it to Cancel and keeps creating while the
        /// element returns true. Update switches it to Cancel and updates the element given to
        /// SetElement. Any other caption does nothing.
        /// </summary>
        public virtual void CreateElement(bool isFreePositioning)
        {
            try
            {
                if (CreateButtonContent == mButtonStr_Create)
                {
                    bool bWillCreateAnotherModule = true;
                    CreateButtonContent = mButtonStr_Cancel;
                    while (bWillCreateAnotherModule)
                    {
                        bWillCreateAnotherModule = ((HorizontalElement)mElement).CreateElement(isFreePositioning);
                    }
                }
                else if (CreateButtonContent == mButtonStr_Update)
                {
                    CreateButtonContent = mButtonStr_Cancel;
                    mElement.UpdateElement();
                }
            }
            catch (Exception ae)
            {
                ErrorHandler.ShowErrorMessage(ae);
            }
            // This runs after the catch block, so the caption returns to Insert whether creation
            // succeeded, failed or was skipped.
            CreateButtonContent = mButtonStr_Create;
        }

        /// <summary>
        /// SetElement calls this after replacing mElement. Each assignment writes the value back to
        /// the same element and raises PropertyChanged, so the bound controls show the new
        /// element's values.
        /// </summary>
        public override void UpdateAttributes()
        {
            Width = GetHorizontalElement().Width;
            Depth = GetHorizontalElement().Depth;
            Electricity = GetHorizontalElement().Electricity;
            ElectricityWidth = GetHorizontalElement().ElectricityWidth;
            InsulationType = GetHorizontalElement().InsulationType;
            ElectricDevice = GetHorizontalElement().ElectricDevice;
            RoofInstallation = GetHorizontalElement().RoofInstallation;
        }
        #endregion
    }
}
