using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using Zenrobex.BusinessLogic;
using Zenrobex.BusinessLogic.Models;

namespace Zenrobex.UI.ViewModels
{
    /// <summary>
    /// Base ViewModel for module parameters.
    /// </summary>
    public class ViewmodelBase : INotifyPropertyChanged
    {
        #region fields

        /// <summary>
        /// Options offered by the insulation type combo box; filled once in the constructor, in the
        /// order EI30, EI60, EI120.
        /// </summary>
        ObservableCollection<string> mInsulationTypes = new ObservableCollection<string>();

        /// <summary>
        /// Holds one of mButtonStr_Create, mButtonStr_Update or mButtonStr_Cancel; CreateElement,
        /// CancelCreation and the view compare the text against these strings, so the button text
        /// doubles as the panel state.
        /// </summary>
        protected string mCreateButtonContent;
        bool mElectricityControlsEnabled = true;
        /// <summary>
        /// Set by each derived constructor and replaced by SetElement; every bound property reads
        /// and writes through it, so it must be non-null before any binding evaluates.
        /// </summary>
        protected ZenrobexElement mElement;

        /// <summary>
        /// Implementation of INotifyPropertyChanged interface;
        /// occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Static and writable, yet compared by value in the state checks; changing one at run time
        /// after a panel has stored the old text breaks those comparisons.
        /// </summary>
        public static string mButtonStr_Create = "Insert";
        public static string mButtonStr_Update = "Update";
        public static string mButtonStr_Cancel = "Cancel";

        //Measuring actions available in the viewmodel
        public enum Action
        {
            /// <summary>
            /// Declared here, but nothing in this class reads it.
            /// </summary>
            ActionMeasureWidth = 1,
            ActionMeasureDepth = 2
        }
        #endregion

        #region constructors

        /// <summary>
        /// Initialize viewmodel
        /// </summary>
        public ViewmodelBase()
        {
            //Fill combobox collection with names of strenghts for elictricity insulation
            mInsulationTypes.Add("EI30");
            mInsulationTypes.Add("EI60");
            mInsulationTypes.Add("EI120");

            // A new panel starts in insert state; SetElement switches it to update state.
            mCreateButtonContent = mButtonStr_Create;


            // Each measure button gets its own command so derived view models can route a measured
            // value to a different property through the Set* overrides.
            RunMeasureWidthCommand = new RelayCommand(param => this.RunMeasureWidth(param), param => this.CanExecuteMeasureCommand(param));
            RunMeasureVerticalWidthCommand = new RelayCommand(param => RunMeasureVerticalWidth(param), param => this.CanExecuteMeasureCommand(param));
            RunMeasureVerticalDepthCommand = new RelayCommand(param => RunMeasureDepthVertical(param), param => this.CanExecuteMeasureCommand(param));
            RunMeasureDepthCommand = new RelayCommand(param => this.RunMeasureDepth(param), param => this.CanExecuteMeasureCommand(param));
        }

        /// <summary>
        /// Type of content in create/cancel button:
        /// Create/Cancel/Update
        /// </summary>
        public string CreateButtonContent
        {
            get
            {
                return mCreateButtonContent;
            }
            set
            {
                mCreateButtonContent = value;
                OnPropertyChanged("CreateButtonContent");
            }
        }

        /// <summary>
        /// Get and set width of module
        /// </summary>
        public double Width
        {
            get { return mElement.Width; }

            set
            {
                mElement.Width = value;
                OnPropertyChanged("Width");
            }
        }
        /// <summary>
        /// Get and set depth of module
        /// </summary>
        public double Depth
        {
            get { return mElement.Depth; }


            set
            {
                mElement.Depth = value;
                OnPropertyChanged("Depth");
            }
        }

        /// <summary>
        /// True if module has a space for electrical installations
        /// </summary>
        public bool Electricity
        {
            get { return mElement.Electricity; }
            set
            {
                mElement.Electricity = value;
                // The electricity width and insulation controls follow this flag, so unchecking it
                // also disables them.
                ElectricityControlsEnabled = value;
                OnPropertyChanged("Electricity");
            }
        }

        /// <summary>
        /// True if controls for electricity should be enabled
        /// </summary>
        public bool ElectricityControlsEnabled
        {
            get { return mElectricityControlsEnabled; }
            set
            {
                mElectricityControlsEnabled = value;
                OnPropertyChanged("ElectricityControlsEnabled");
            }
        }

        /// <summary>
        /// Width of wall where electricity installations is
        /// </summary>
        public double ElectricityWidth
        {
            get { return mElement.ElectricityWidth; }
            set
            {
                mElement.ElectricityWidth = value;
                OnPropertyChanged("ElectricityWidth");
            }
        }

        /// <summary>
        /// Insulation strength type for electricity installations
        /// </summary>
        public string InsulationType
        {
            get { return mElement.InsulationType; }
            set
            {
                mElement.InsulationType = value;
                OnPropertyChanged("InsulationType");
            }
        }

        /// <summary>
        /// True if element will be mounted on the roof.
        /// </summary>
        public bool RoofInstallation
        {
            get { return mElement.RoofInstallation; }
            set
            {
                mElement.RoofInstallation = value;
                OnPropertyChanged("RoofInstallation");
            }
        }

        /// <summary>
        /// Provides access to command executed by a button that measures width.
        /// </summary>
        public ICommand RunMeasureWidthCommand { get; internal set; }
        /// <summary>
        /// Provides access to command executed by a button that measures depth.
        /// </summary>
        public ICommand RunMeasureDepthCommand { get; internal set; }

        /// <summary>
        /// Provides access to command executed by a button that measures width.
        /// </summary>
        public ICommand RunMeasureVerticalWidthCommand { get; internal set; }
        public ICommand RunMeasureVerticalDepthCommand { get; internal set; }

        #endregion

        #region methods

        /// <summary>
        /// Occurs when property changes
        /// </summary>
        /// <param name="propertyName"></param>
        protected void OnPropertyChanged(string propertyName)
        {
            // Handlers are optional; raising the event with no subscriber would throw a
            // NullReferenceException.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Provides access to strengths of electricity insulations within module
        /// </summary>
        /// <returns></returns>
        public ObservableCollection<string> GetInsulationTypes()
        {
            return mInsulationTypes;
        }

        /// <summary>
        /// Creates module, using current values of attributes.
        /// </summary>
        public virtual void CreateElement()
        {
            // An exception from creating or updating is shown to the user and does not leave the
            // button stuck on Cancel, because the reset after the catch still runs.
            try
            {
                if (CreateButtonContent == mButtonStr_Create)
                {
                    bool bWillCreateAnotherModule = true;
                    // While the loop runs the button reads Cancel, so CancelCreation can stop the
                    // placement in progress.
                    CreateButtonContent = mButtonStr_Cancel;
                    // Keeps inserting modules while the element reports that another one should
                    // follow; a false return ends the sequence.
                    while (bWillCreateAnotherModule)
                    {
                        bWillCreateAnotherModule = mElement.CreateElement();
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
            // Runs after success and failure alike, so the panel always returns to insert state.
            CreateButtonContent = mButtonStr_Create;
        }

        /// <summary>
        /// Cancels creation of module - there will be no such module created.
        /// </summary>
        public void CancelCreation()
        {
            // Only a running insert or update is passed on to the element; in update state the
            // panel just drops back to insert, and in insert state nothing happens.
            if (CreateButtonContent == mButtonStr_Cancel)
            {
                mElement.CancelCreation();
            }
            else if (CreateButtonContent == mButtonStr_Update)
            {
                CreateButtonContent = mButtonStr_Create;
            }
        }
        /// <summary>
        /// Set element -  this element is later updated instead of being created.
        /// </summary>
        /// <param name="element"></param>
        public void SetElement(ZenrobexElement element)
        {
            // The given element replaces the one built by the constructor, so later edits and
            // UpdateElement act on the existing element.
            mElement = element;
            CreateButtonContent = mButtonStr_Update;
            // Must follow the assignment so the bound properties are reloaded from the element
            // just set.
            UpdateAttributes();
        }

        /// <summary>
        /// Run measure after pressing measure button
        /// </summary>
        /// <param name="parameter"></param>
        public void RunMeasureWidth(object parameter)
        {
            try
            {
                // Any failure while measuring is shown to the user and leaves the current width
                // unchanged.
                double dMeasuredValue = MeasureAssistant.MeasureWidth();
                SetWidth(dMeasuredValue);
            }
            catch (Exception ae)
            {
                ErrorHandler.ShowErrorMessage(ae);
            }
        }
        public void RunMeasureDepth(object parameter)
        {
            try
            {
                double dMeasuredValue = MeasureAssistant.MeasureDepth();
                SetDepth(dMeasuredValue);
            }
            catch (Exception ae)
            {
                ErrorHandler.ShowErrorMessage(ae);
            }
        }

        /// <summary>
        /// Takes the same width measurement as RunMeasureWidth but hands it to
        /// SetVerticalElementWidth, which the vertical panel applies to the element itself.
        /// </summary>
        public void RunMeasureVerticalWidth(object parameter)
        {
            try
            {
                double dMeasuredValue = MeasureAssistant.MeasureWidth();
                SetVerticalElementWidth(dMeasuredValue);
            }
            catch (Exception ae)
            {
                ErrorHandler.ShowErrorMessage(ae);
            }
        }
        public void RunMeasureDepthVertical(object parameter)
        {
            try
            {
                double dMeasuredValue = MeasureAssistant.MeasureDepth();
                SetVerticalElementDepth(dMeasuredValue);
            }
            catch (Exception ae)
            {
                ErrorHandler.ShowErrorMessage(ae);
            }
        }

        /// <summary>
        /// Specifies if user may run the measurement
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public bool CanExecuteMeasureCommand(object parameter)
        {
            // Measuring is always allowed; the view disables the buttons itself while an insert is
            // running.
            return true;
        }

        /// <summary>
        /// Refreshes module input controls with current default parameters
        /// </summary>
        public virtual void Refresh()
        { }

        /// <summary>
        /// Derived view models copy the current element's values into their bound properties here,
        /// so the controls show the element passed to SetElement.
        /// </summary>
        public virtual void UpdateAttributes()
        { }

        /// <summary>
        /// Empty by default, so a measurement is ignored by any view model that does not override
        /// it.
        /// </summary>
        protected virtual void SetWidth(double width)
        { }

        protected virtual void SetDepth(double depth)
        { }

        protected virtual void SetVerticalElementWidth(double width)
        { }

        protected virtual void SetVerticalElementDepth(double depth)
        { }
        #endregion
    }
}
