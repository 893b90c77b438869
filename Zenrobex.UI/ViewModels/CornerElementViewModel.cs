using Zenrobex.BusinessLogic;
using Zenrobex.BusinessLogic.Models;

namespace Zenrobex.UI.ViewModels
{
    using GeneralSettings = Zenrobex.BusinessLogic.Models.GeneralSettings;

    /// <summary>
    /// Viewmodel for inside corner element
    /// </summary>
    class CornerElementViewModel : ViewmodelBase
    {
        /// <summary>
        /// This viewmodel is shared by two different <class>Zenrobex.BusinessLogic.Models.CornerElement</class>;
        /// some parameters are common for these corners (such as electricity width), some are unique - such as
        /// SetWidth/SetDepth methods.
        /// </summary>
        bool mInsideCorner;

        /// <summary>
        /// Constructor - intializes mInsideCorner datafield according to the parameter.
        /// </summary>
        /// <param name="bIsInside"></param>
        public CornerElementViewModel(bool bIsInside)
        {
            // Decides which kind of corner element is built; the view model keeps this value for
            // its lifetime.
            mInsideCorner = bIsInside;
            mElement = new CornerElement(mInsideCorner);
        }


        private CornerElement GetCornerElement()
        {
            return (CornerElement)mElement;
        }

        /// <summary>
        /// Sets width - width is measured and must be set
        /// </summary>
        /// <param name="width"></param>
        protected override void SetWidth(double width)
        {
            // Inside and outside corners both apply the measured width directly to the element.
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


        /// <summary>
        /// Refresh viewmodel - set current default parameters primary values
        /// </summary>
        public override void Refresh()
        {
            // Update controls in CornerElement window to the values from settings
            Width = GeneralSettings.GetInstance().Width;
            // Defaults come from the same Width and Depth settings as the horizontal panel, not
            // the vertical ones.
            Depth = GeneralSettings.GetInstance().Depth;
            Electricity = GeneralSettings.GetInstance().Electricity;
            ElectricityWidth = GeneralSettings.GetInstance().ElectricityWidth;
            InsulationType = GeneralSettings.GetInstance().InsulationType;
            RoofInstallation = GeneralSettings.GetInstance().RoofInstallation;
        }

        public override void UpdateAttributes()
        {
            Width = GetCornerElement().Width;
            Depth = GetCornerElement().Depth;
            Electricity = GetCornerElement().Electricity;
            ElectricityWidth = GetCornerElement().ElectricityWidth;
            InsulationType = GetCornerElement().InsulationType;
            // Reloading the values raises PropertyChanged so the corner panel shows the element
            // set through SetElement.
            RoofInstallation = GetCornerElement().RoofInstallation;
        }
    }
}
