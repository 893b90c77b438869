/*
 * Holds a VerticalElementViewModel as its DataContext and passes create, refresh, cancel and
 * set-element calls on to it. The Apply button first checks the binding errors on the size fields
 * and the view model's depth rule. It then either cancels or creates, depending on the button
 * caption. While an element is being created, the input controls are turned off, and they are
 * turned back on afterwards.
 */
using System.Windows;
using System.Windows.Controls;
using Zenrobex.UI.ViewModels;
using Zenrobex.BusinessLogic.Models;
using Welvidor.Utils;

namespace Zenrobex.UI {
    /// <summary>
    /// Interaction logic for VerticalElement.xaml
    /// </summary>
    public partial class VerticalElement : UserControl
    {
        #region fields

        VerticalElementViewModel verticalElemViewModel;

        #endregion

        #region constructors

        public VerticalElement()
        {
            InitializeComponent();

            verticalElemViewModel = new VerticalElementViewModel();

            this.DataContext = verticalElemViewModel;
            
        }
        #endregion

        #region events

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        #endregion

        #region methods

        /// <summary>
        /// Create vertical element without free positioning enabled
        /// </summary>
        public void CreateElement()
        {
            // Inputs stay disabled while the view model's create loop runs, since that loop can go
            // on through several modules. The finally block turns them back on even if creation
            // throws.
            EnableButtons(false);
            try
            {
                verticalElemViewModel.CreateElement();
            }
            finally
            {
                EnableButtons(true);
            }
        }

        public void Refresh()
        {
            verticalElemViewModel.Refresh();
        }

        public void CancelCreation()
        {
            verticalElemViewModel.CancelCreation();
        }
        public void SetElement(ZenrobexElement element)
        {
            verticalElemViewModel.SetElement(element);
        }
        #endregion        

        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The electricity width box is checked only while it is enabled, so an error left
                // on a switched-off field does not block Apply. The depth check fails when a
                // connect element is on and the depth is not more than the minimum difference
                // below the connect element depth.
                if(Validation.GetHasError(this.WidthTextBox) ||
                    Validation.GetHasError(this.DepthTextBox) ||
                    Validation.GetHasError(this.ConnectionElementWidthTextBox) ||
                    Validation.GetHasError(this.ConnectionElementDepthTextBox) ||
                    (this.ElectricityWidthTextBox.IsEnabled && Validation.GetHasError(this.ElectricityWidthTextBox)) ||
                    !verticalElemViewModel.ValidateVerticalElementDepth ())
                {
                    // This is caught by the handler below. The handler shows the message and
                    // resets the caption.
                    throw new ApplicationException("Please, check highlighted fields");
                }

                // During creation the view model sets its caption to the shared Cancel string, so
                // a click in that state cancels instead of starting a new creation.
                if (ApplyButton.Content.ToString() == ViewmodelBase.mButtonStr_Cancel)
                {
                    verticalElemViewModel.CancelCreation();
                }
                else
                {
                    CreateElement();
                }
            }
            catch (System.Exception ae)
            {
                ApplyButton.Content = ViewmodelBase.mButtonStr_Create;
                ErrorHandler.ShowErrorMessage(ae);
            }
        }

        private void EnableButtons(bool enabled)
        {
            WidthTextBox.IsEnabled = enabled;
            DepthTextBox.IsEnabled = enabled;
            HeightTextBox.IsEnabled = enabled;
            WidthButton.IsEnabled = enabled;
            DepthButton.IsEnabled = enabled;
            ElectricalCheckBox.IsEnabled = enabled;
            // These controls come back only if electricity is still selected, so turning inputs
            // back on does not unlock options the user has switched off.
            ElectricityWidthTextBox.IsEnabled = enabled && verticalElemViewModel.Electricity;
            ElectricityInsulationTypeCombo.IsEnabled = enabled && verticalElemViewModel.Electricity;
            ElectricalDeviceCheckBox.IsEnabled = enabled;
            ConnectElementCheckBox.IsEnabled = enabled;
            // The connection-element controls and the roof option follow the view model's
            // ConnectElement flag in the same way.
            ConnectionElementWidthTextBox.IsEnabled = enabled && verticalElemViewModel.ConnectElement;
            ConnectionElementDepthTextBox.IsEnabled = enabled && verticalElemViewModel.ConnectElement;
            ConnectionElementWidthButton.IsEnabled = enabled && verticalElemViewModel.ConnectElement;
            ConnectionElementDepthButton.IsEnabled = enabled && verticalElemViewModel.ConnectElement;
            RoofInstallation.IsEnabled = enabled && verticalElemViewModel.ConnectElement;
        }
    }
}
