/*
 * Edits and creates a corner element through a CornerElementViewModel built with the flag true,
 * which is also the control's DataContext. The public methods forward to the view model. The Apply
 * handler first checks the bound text boxes for validation errors. It then cancels or creates
 * depending on the button's current caption. Any exception, including a failed validation, resets
 * the caption to the create text and is shown by ErrorHandler. CreateElement locks the inputs for
 * the length of the view-model call.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Zenrobex.UI.ViewModels;
using Zenrobex.BusinessLogic.Models;

namespace Zenrobex.UI
{
    /// <summary>
    /// Interaction logic for CornerInElement.xaml
    /// </summary>
    public partial class CornerInElement : UserControl
    {
        /// <summary>
        /// Set once in the constructor and used as both the DataContext and the target of every
        /// forwarded call.
        /// </summary>
        CornerElementViewModel cornerElementViewModel;

        public CornerInElement()
        {
            InitializeComponent();
            // The same view model type serves CornerOutElement, which passes false; this flag is
            // the only difference between the two controls.
            cornerElementViewModel = new CornerElementViewModel(true);
            // The XAML bindings resolve against this instance, so the Electricity value read in
            // EnableButtons comes from the same object the controls edit.
            this.DataContext = cornerElementViewModel;
        }

        /// <summary>
        /// Controls are disabled while the element is created so the user cannot change inputs
        /// mid-creation; they are enabled again even if creation throws, and the click handler's
        /// catch runs.
        /// </summary>
        public void CreateElement()
        {
            EnableButtons(false);
            try
            {
                cornerElementViewModel.CreateElement();
            }
            finally
            {
                // Re-enabling goes through EnableButtons, so the electricity width box and
                // insulation combo come back only when Electricity is true.
                EnableButtons(true);
            }
        }

        public void Refresh()
        {
            cornerElementViewModel.Refresh();
        }

        public void CancelCreation()
        {
            cornerElementViewModel.CancelCreation();
        }

        public void SetElement(ZenrobexElement element)
        {
            cornerElementViewModel.SetElement(element);
        }

        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {                
                // The electricity width box counts only while enabled, so a leftover error in it
                // does not block Apply when electricity is switched off.
                if (Validation.GetHasError(WidthTextBox)
                    || Validation.GetHasError(DepthTextBox)
                    || (ElectricityWidthTextBox.IsEnabled && Validation.GetHasError(ElectricityWidthTextBox)))
                {
                    // Thrown inside the try so that a validation failure takes the same path as a
                    // creation failure: caption reset, then a message box.
                    throw new Welvidor.Utils.ApplicationException("Please, check the entered values.");
                }

                // One button serves as both create and cancel, and its current caption decides
                // which; it is compared with the shared ViewmodelBase caption strings.
                if (ApplyButton.Content.ToString() == ViewmodelBase.mButtonStr_Cancel)
                {
                    cornerElementViewModel.CancelCreation();
                }
                else
                {
                    this.CreateElement();
                }                
            }
            catch (Exception ex)
            {
                // After any failure the caption is forced back to the create text, so the next
                // click tries creation again rather than cancelling.
                this.ApplyButton.Content = ViewmodelBase.mButtonStr_Create;
                ErrorHandler.ShowErrorMessage(ex);
            }
        }

        /// <summary>
        /// With enabled true and Electricity false, every control is enabled except the electricity
        /// width box and insulation combo; with enabled false, all are disabled.
        /// </summary>
        private void EnableButtons(bool enabled)
        {
            this.RoofInstallationCheckbox.IsEnabled = enabled;
            this.WidthTextBox.IsEnabled = enabled;
            this.DepthTextBox.IsEnabled = enabled;
            this.WidthButton.IsEnabled = enabled;
            this.DepthButton.IsEnabled = enabled;
            this.ElectricalCheckBox.IsEnabled = enabled;
            this.ElectricityWidthTextBox.IsEnabled = enabled && cornerElementViewModel.Electricity;
            this.ElectricityInsulationTypeCombo.IsEnabled = enabled && cornerElementViewModel.Electricity;
        }
    }
}
