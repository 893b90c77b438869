/*
 * Code-behind for a corner element control that mirrors CornerInElement, except that its
 * CornerElementViewModel is built with false. Public calls forward to that view model. The Apply
 * handler rejects input while the width, depth or enabled electricity width box holds a validation
 * error. It otherwise cancels or creates according to the button caption and reports any exception
 * through ErrorHandler after resetting the caption.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Zenrobex.UI.ViewModels;
using Zenrobex.BusinessLogic.Models;

namespace Zenrobex.UI
{
    /// <summary>
    /// Interaction logic for CornerOutElement.xaml
    /// </summary>
    public partial class CornerOutElement : UserControl
    {
        /// <summary>
        /// The view model instance behind both the bindings and the forwarded calls; assigned only
        /// in the constructor.
        /// </summary>
        CornerElementViewModel cornerOutElementViewModel;

        public CornerOutElement()
        {
            InitializeComponent();
            // false selects this variant of the shared corner view model, while CornerInElement
            // passes true.
            cornerOutElementViewModel = new CornerElementViewModel(false);
            this.DataContext = cornerOutElementViewModel;
        }

        /// <summary>
        /// Controls are disabled during creation; they are enabled again if it throws, and the
        /// exception is handled by the click handler.
        /// </summary>
        public void CreateElement()
        {
            EnableButtons(false);
            try
            {
                cornerOutElementViewModel.CreateElement();
            }
            finally
            {
                // EnableButtons(true) re-reads Electricity, so the electricity inputs stay
                // disabled if electricity is off.
                EnableButtons(true);
            }
        }

        public void Refresh()
        {
            cornerOutElementViewModel.Refresh();
        }

        public void CancelCreation()
        {
            cornerOutElementViewModel.CancelCreation();
        }

        public void SetElement(ZenrobexElement element)
        {
            cornerOutElementViewModel.SetElement(element);
        }

        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A disabled electricity width box is skipped, so its stale errors are ignored
                // while electricity is off.
                if (Validation.GetHasError(WidthTextBox)
                    || Validation.GetHasError(DepthTextBox)
                    || (ElectricityWidthTextBox.IsEnabled && Validation.GetHasError(ElectricityWidthTextBox)))
                {
                    throw new Welvidor.Utils.ApplicationException("Please, check the entered values.");
                }

                // The caption, not a separate flag, tells whether a creation is in progress and
                // should be cancelled.
                if (ApplyButton.Content.ToString() == ViewmodelBase.mButtonStr_Cancel)
                {
                    cornerOutElementViewModel.CancelCreation();
                }
                else
                {
                    this.CreateElement();
                }
            }
            catch (Exception ex)
            {
                // Resetting the caption means that a failed cancel or create leaves the button
                // ready to start a new creation.
                this.ApplyButton.Content = ViewmodelBase.mButtonStr_Create;
                ErrorHandler.ShowErrorMessage(ex);
            }
        }

        /// <summary>
        /// The two electricity controls need both enabled and the view model's Electricity to be
        /// true; the other controls just follow enabled.
        /// </summary>
        private void EnableButtons(bool enabled)
        {
            this.RoofInstallationCheckbox.IsEnabled = enabled;
            this.WidthTextBox.IsEnabled = enabled;
            this.DepthTextBox.IsEnabled = enabled;
            this.WidthButton.IsEnabled = enabled;
            this.DepthButton.IsEnabled = enabled;
            this.ElectricalCheckBox.IsEnabled = enabled;
            this.ElectricityWidthTextBox.IsEnabled = enabled && cornerOutElementViewModel.Electricity;
            this.ElectricityInsulationTypeCombo.IsEnabled = enabled && cornerOutElementViewModel.Electricity;
        }
    }
}
