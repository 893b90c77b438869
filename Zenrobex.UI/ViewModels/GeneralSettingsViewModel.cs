/*
 * Exposes the shared GeneralSettings singleton to the settings panel's bindings. Each property
 * reads from and writes to GetInstance() directly and raises PropertyChanged under its own name,
 * so the view model holds no copy of the values apart from the systems list. Through
 * IDataErrorInfo it validates DepthVertical against DepthGeneral when ConnectElement is on.
 * Refresh revalidates and reloads the project settings, rebuilds the systems list, then reassigns
 * System and RoomHeight to refresh their bindings. The SetWidth and SetDepth overrides route
 * base-class width and depth requests to the matching properties.
 */
using System;
using System.ComponentModel;
using Zenrobex.BusinessLogic.Models;
using System.Collections.ObjectModel;
using Zenrobex.BusinessLogic;

namespace Zenrobex.UI.ViewModels
{
    using GeneralSettings = Zenrobex.BusinessLogic.Models.GeneralSettings;

    class GeneralSettingsViewModel : ViewmodelBase, IDataErrorInfo
    {
        /// <summary>
        /// A snapshot of the singleton's system names; it is replaced in the constructor and in
        /// Refresh, and bindings see the new list only through the Systems notification.
        /// </summary>
        ObservableCollection<string> magiCadSystems;

        public GeneralSettingsViewModel()
        {
            magiCadSystems = new ObservableCollection<string>(GeneralSettings.GetInstance().MagiCADSystems);
        }

        public double RoomHeight
        {
            get
            {
                return GeneralSettings.GetInstance().RoomHeight;
            }
            set
            {
                GeneralSettings.GetInstance().RoomHeight = value;
                OnPropertyChanged("RoomHeight");
            }
        }

        /// <summary>
        /// Only DepthVertical is validated; every other column returns the empty string, which
        /// IDataErrorInfo treats as valid.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string result = "";
                switch (columnName)
                {
                    case "DepthVertical":
                        // Fails when DepthVertical is not at least the minimum difference below
                        // DepthGeneral; if DepthGeneral were 300 and the difference 50, 250 would
                        // be reported and 249 would pass. With ConnectElement off, no value is
                        // reported.
                        if (this.ConnectElement && (DepthVertical >= DepthGeneral - AppConstants.Min_Diff_Vertical_Depth_Conn_Depth))
                        {
                            result = @"Vertical element depth must be at least "
                                    + AppConstants.Min_Diff_Vertical_Depth_Conn_Depth.ToString()
                                    + @"mm less than Connect element depth";
                        }
                        break;

                }
                return result;
            }
        }

        public string Error
        {
            get
            {
                return "Error";
            }
        }

        public bool Electricity
        {
            get
            {
                return GeneralSettings.GetInstance().Electricity;
            }
            set
            {
                GeneralSettings.GetInstance().Electricity = value;
                OnPropertyChanged("Electricity");
            }
        }

        public double ElectricityWidth
        {
            get
            {
                return GeneralSettings.GetInstance().ElectricityWidth;
            }
            set
            {
                GeneralSettings.GetInstance().ElectricityWidth = value;
                OnPropertyChanged("ElectricityWidth");
            }
        }

        public string InsulationType
        {
            get
            {
                return GeneralSettings.GetInstance().InsulationType;
            }
            set
            {
                GeneralSettings.GetInstance().InsulationType = value;
                OnPropertyChanged("InsulationType");
            }
        }  

        public double WidthGeneral
        {
            get
            {
                return GeneralSettings.GetInstance().Width;
            }
            set
            {
                 GeneralSettings.GetInstance().Width = value;
                 OnPropertyChanged("WidthGeneral");
            }
        }

        public double DepthGeneral
        {
            get
            {
                return GeneralSettings.GetInstance().Depth;
            }
            set
            {
                GeneralSettings.GetInstance().Depth = value;
                OnPropertyChanged("DepthGeneral");
            }
        }

        public double WidthVertical
        {
            get
            {
                return GeneralSettings.GetInstance().WidthVertical;
            }
            set
            {
                GeneralSettings.GetInstance().WidthVertical = value;
                OnPropertyChanged("WidthVertical");
            }
        }

        public double DepthVertical
        {
            get
            {
                return GeneralSettings.GetInstance().DepthVertical;
            }
            set
            {
                GeneralSettings.GetInstance().DepthVertical = value;
                OnPropertyChanged("DepthVertical");
            }
        }

        /// <summary>
        /// Bound to the selected system; a null assignment, as a list reset can produce, is ignored
        /// so the stored selection is kept and no notification is raised.
        /// </summary>
        public string System
        {
            get
            {
                return GeneralSettings.GetInstance().SelectedSystem;
            }
            set
            {
                if (null != value)
                {
                    GeneralSettings.GetInstance().SelectedSystem = value;
                    OnPropertyChanged("System");
                }
            }
        }

        public bool RoofInstallation
        {
            get
            {
                return GeneralSettings.GetInstance().RoofInstallation;
            }
            set
            {
                GeneralSettings.GetInstance().RoofInstallation = value;
                OnPropertyChanged("RoofInstallation");
            }
        }

        public bool ConnectElement
        {
            get
            {
                return GeneralSettings.GetInstance().ConnectElement;
            }
            set
            {
                GeneralSettings.GetInstance().ConnectElement = value;
                OnPropertyChanged("ConnectElement");
            }
        }

        /// <summary>
        /// Returns the current list instance, so callers must read it again after the Systems
        /// notification in Refresh.
        /// </summary>
        public ObservableCollection<string> Systems
        {
            get
            {
                return magiCadSystems;
            }
        }

        /// <summary>
        /// The base class calls these overrides to set dimensions; they go through the properties
        /// so the singleton is updated and PropertyChanged is raised.
        /// </summary>
        override protected void SetWidth(double width)
        {
            WidthGeneral = width;
        }

        override protected void SetDepth(double depth)
        {
            DepthGeneral = depth;
        }

        override protected void SetVerticalElementWidth(double width)
        {
            WidthVertical = width;
        }

        override protected void SetVerticalElementDepth(double depth)
        {
            DepthVertical = depth;
        }

        /// <summary>
        /// The settings panel creates no element, so this override does nothing.
        /// </summary>
        public override void CreateElement()
        {            
        }

        public override void Refresh()
        {
            // A validation failure here is discarded so the project settings update below still
            // runs.
            try
            {
                GeneralSettings.GetInstance().ValidateMagiCADSettings();
            }
            catch { }
            

            try
            {
                GeneralSettings.GetInstance().UpdateMagicadProjectSettings();
                // A new collection replaces the old one rather than being edited in place, so
                // PropertyChanged for Systems is needed for the bound list to change.
                magiCadSystems = new ObservableCollection<string>(GeneralSettings.GetInstance().MagiCADSystems); 
                this.OnPropertyChanged("Systems");

                // Assigning the singleton's own values back raises PropertyChanged, so the bound
                // controls reselect and redisplay after the list and project settings change; a
                // null selected system is skipped by the setter.
                this.System = GeneralSettings.GetInstance().SelectedSystem;
                this.RoomHeight = GeneralSettings.GetInstance().RoomHeight;
            }
            catch (Exception ex)
            {
                // Errors from the update and rebuild are shown to the user, unlike validation
                // errors, which are silenced above.
                ErrorHandler.ShowErrorMessage(ex);
            }
        }
    }
}
