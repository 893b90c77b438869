using System.ComponentModel;
using Zenrobex.BusinessLogic;
using Zenrobex.BusinessLogic.Models;

namespace Zenrobex.UI.ViewModels
{
    using GeneralSettings = Zenrobex.BusinessLogic.Models.GeneralSettings;
    using VerticalElement = Zenrobex.BusinessLogic.Models.VerticalElement;

    /// <summary>
    /// Viewmodel for vertical element
    /// </summary>
    public class VerticalElementViewModel : ViewmodelBase, IDataErrorInfo
    {
        /// <summary>
        /// Field for enabling/diabling connect element - connect element cannot be
        /// enabled for vertical element, if there is no connect element.
        /// Same is used in for enabling/disabling controls connected to Align/Free positioning
        /// </summary>
        bool mConnectControlsEnabled = true;

        public VerticalElementViewModel()
        {
            mElement = new VerticalElement();
        }

        #region properties

        /// <summary>
        /// Validate vertical element properties
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public string this[string columnName]
        {
            get
            {
                string strErrorMessage = string.Empty;

                // Only "Depth" is validated; every other column gets an empty message and counts
                // as valid.
                ValidateUserInput(out strErrorMessage, columnName);

                return strErrorMessage;
            }
        }

        /// <summary>
        /// Validates vertical element depth - must be sufficiently less than connect element, if there exist connect element.
        /// </summary>
        /// <returns></returns>
        public bool ValidateVerticalElementDepth ()
        {
            string strErrorMessage = string.Empty;

            // Runs the same rule the Depth text box shows, so the apply handler can block an
            // insert that would break it.
            ValidateUserInput(out strErrorMessage, "Depth");

            if( strErrorMessage.Length > 0)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Validates vertical element properties, that user has give as input: electric insulation width,
        /// vertical element depth
        /// </summary>
        /// <param name="pstrMessage"></param>
        /// <param name="pstrColumnName"></param>
        private void ValidateUserInput(out string pstrMessage, string pstrColumnName)
        {
            pstrMessage = string.Empty;
            switch (pstrColumnName)
            {
                case "Depth":
                    // The check applies only with a connect element; for example with a connect
                    // depth of 300 and a minimum difference of d, any depth of 300 - d or more is
                    // rejected.
                    if (ConnectElement && Depth >= ConnectElementDepth - AppConstants.Min_Diff_Vertical_Depth_Conn_Depth)
                    {
                        // The text states a limit of d + 1 because a depth of exactly connect
                        // depth minus d is already rejected, for whole millimetre values.
                        pstrMessage = "Vertical element depth must be at least " +
                            (AppConstants.Min_Diff_Vertical_Depth_Conn_Depth + 1).ToString() +
                            "mm less than Connect element depth";
                    }
                    break;
                default:
                    break;
            }
        }

        public string Error
        {
            get { return "Error"; }
        }
        /// <summary>
        /// True if element has a space for an electrical device
        /// </summary>
        public bool ElectricDevice
        {
            get { return ((VerticalElement)mElement).ElectricDevice; }
            set
            {
                ((VerticalElement)mElement).ElectricDevice = value;
                OnPropertyChanged("ElectricDevice");
            }
        }

        /// <summary>
        /// Height is difference between room height and width of element
        /// </summary>
        public double Height
        {
            get { return ((VerticalElement)mElement).Height; }

            set
            {
                ((VerticalElement)mElement).Height = value;
                OnPropertyChanged("Height");
            }
        }

        /// <summary>
        /// True if element has a space for mounting connecting element to another
        /// element, that is not vertical (not wall, door)
        /// </summary>
        public bool ConnectElement
        {
            get { return ((VerticalElement)mElement).ConnectElement; }
            set
            {
                ((VerticalElement)mElement).ConnectElement = value;
                // The connect element inputs follow this flag, so unchecking it also disables
                // them.
                ConnectElementControlsEnabled = value;
                OnPropertyChanged("ConnectElement");
                // Depth validity depends on ConnectElement, so the Depth binding is told to re-run
                // validation.
                OnPropertyChanged("Depth");
            }
        }

        public bool ConnectElementControlsEnabled
        {
            get { return mConnectControlsEnabled; }
            set
            {
                mConnectControlsEnabled = value;
                OnPropertyChanged("ConnectElementControlsEnabled");
            }
        }

        /// <summary>
        /// Width of connecting element
        /// </summary>
        public double ConnectElementWidth
        {
            get { return ((VerticalElement)mElement).ConnectElementWidth; }
            set
            {
                ((VerticalElement)mElement).ConnectElementWidth = value;
                // Height follows the connect element width; for example a room height of 2700 and
                // a width of 300 give a height of 2400.
                Height = GeneralSettings.GetInstance().RoomHeight - value;
                OnPropertyChanged("ConnectElementWidth");
            }
        }

        /// <summary>
        /// Depth of connecting element
        /// </summary>
        public double ConnectElementDepth
        {
            get { return ((VerticalElement)mElement).ConnectElementDepth; }
            set
            {
                ((VerticalElement)mElement).ConnectElementDepth = value;
                OnPropertyChanged("ConnectElementDepth");
                // Raised so the Depth rule is re-checked against the new connect depth.
                OnPropertyChanged("Depth");
            }
        }


        /// <summary>
        /// Will be roof installed on the vertical element.
        /// Similar with RoofInstallation property, just "VerticalElem" part in the name
        /// of settings to distinguish when user runs settings command in different elements
        /// </summary>
        public bool RoofInstallationVerticalElem
        {
            get { return ((VerticalElement)mElement).RoofInstallationVerticalElem; }
            set
            {
                ((VerticalElement)mElement).RoofInstallationVerticalElem = value;
            }
        }

        #endregion

        #region methods

        /// <summary>
        /// Sets connecting element width - width is measured and must be set
        /// </summary>
        /// <param name="width"></param>
        protected override void SetWidth(double width)
        {
            // On the vertical panel the plain width and depth commands measure the connect
            // element; the element itself is measured through the vertical commands.
            ConnectElementWidth = width;
            OnPropertyChanged("Width");
        }

        /// <summary>
        /// Sets connecting element depth - depth is measured and must be set
        /// </summary>
        /// <param name="depth"></param>
        protected override void SetDepth(double depth)
        {
            ConnectElementDepth = depth;
            OnPropertyChanged("Depth");
        }

        protected override void SetVerticalElementWidth(double width)
        {
            Width = width;
            OnPropertyChanged("Width");
        }

        protected override void SetVerticalElementDepth(double depth)
        {
            Depth = depth;
            OnPropertyChanged("Depth");
        }
        private VerticalElement GetVerticalElement()
        {
            return (VerticalElement)mElement;
        }

        /// <summary>
        /// Refresh viewmodel - set current default parameters primary values
        /// </summary>
        public override void Refresh()
        {
            // Update controls in VerticalElement window to the values from settings
            Width = GeneralSettings.GetInstance().WidthVertical;
            Depth = GeneralSettings.GetInstance().DepthVertical;
            Electricity = GeneralSettings.GetInstance().Electricity;
            ElectricityWidth = GeneralSettings.GetInstance().ElectricityWidth;
            InsulationType = GeneralSettings.GetInstance().InsulationType;
            // Set here, then set again through the ConnectElementWidth setter below, which also
            // computes room height minus the settings width, so the result is the same.
            Height = GeneralSettings.GetInstance().RoomHeight - GeneralSettings.GetInstance().Width;
            RoofInstallation = GeneralSettings.GetInstance().RoofInstallation;
            // Set before the connect depth so that the Depth check, raised when the connect depth
            // changes, already sees whether a connect element is used.
            ConnectElement = GeneralSettings.GetInstance().ConnectElement;
            ConnectElementWidth = GeneralSettings.GetInstance().Width;
            ConnectElementDepth = GeneralSettings.GetInstance().Depth;
        }

        public override void UpdateAttributes()
        {
            Width = GetVerticalElement().Width;
            Depth = GetVerticalElement().Depth;
            // The connect width setter overwrites Height, so Height is read back from the element
            // later on.
            ConnectElementWidth = GetVerticalElement().ConnectElementWidth;
            ConnectElementDepth = GetVerticalElement().ConnectElementDepth;
            Electricity = GetVerticalElement().Electricity;
            ElectricityWidth = GetVerticalElement().ElectricityWidth;
            ElectricDevice = GetVerticalElement().ElectricDevice;
            InsulationType = GetVerticalElement().InsulationType;
            // Must come after ConnectElementWidth, because that setter replaces Height with room
            // height minus the width.
            Height = GetVerticalElement().Height;
            RoofInstallation = GetVerticalElement().RoofInstallation;
            ConnectElement = GetVerticalElement().ConnectElement;
        }
        #endregion
    }
}
