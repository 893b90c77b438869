/*
 * Edits and creates a horizontal element through a HorizontalElementViewModel that is also the
 * DataContext. Two radio buttons pick the insert option. Only the free option enables the width
 * and depth inputs, includes them in validation, and is passed to the view model's CreateElement
 * as true. Apply cancels or creates according to the button caption, and any exception resets the
 * caption and is shown by ErrorHandler. The radio click handlers and Refresh keep the width and
 * depth controls' enabled state in step with the selected option.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Zenrobex.BusinessLogic.Models;
using Zenrobex.UI.ViewModels;


namespace Zenrobex.UI
{
    /// <summary>
    /// Interaction logic for HorizontalElement.xaml
    /// </summary>
    public partial class HorizontalElement : UserControl
    {
        /// <summary>
        /// Created once in the constructor and shared by the bindings and every forwarded call.
        /// </summary>
        HorizontalElementViewModel horizElemViewModel;
        
        public HorizontalElement()
        {
            InitializeComponent();
            horizElemViewModel = new HorizontalElementViewModel();
            this.DataContext = horizElemViewModel;
        }

        public void CreateElement()
        {
            EnableButtons(false);
            try
            {
                // Passes true when the free insert option is checked and false for combine,
                // letting the view model choose how to place the element.
                horizElemViewModel.CreateElement(this.InsertOptFreeRadio.IsChecked.Value);
            }
            finally
            {
                EnableButtons(true);
            }
        }

        public void Refresh()
        {
            horizElemViewModel.Refresh();
            // After the view model refreshes, the width and depth controls are re-enabled or
            // disabled to match the radio selection, since only the radio click handlers change
            // them otherwise.
            this.EnableWidthDepthControls(this.InsertOptFreeRadio.IsChecked.Value);
        }

        public void CancelCreation()
        {
            horizElemViewModel.CancelCreation();
        }

        public void SetElement(ZenrobexElement element)
        {
            horizElemViewModel.SetElement(element);
        }

        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // In free mode width, depth and an enabled electricity width are all checked.
                if (this.InsertOptFreeRadio.IsChecked.Value)
                {
                    if(Validation.GetHasError(this.WidthTextBox) 
                        || Validation.GetHasError(this.DepthTextBox)
                        || (ElectricityWidthTextBox.IsEnabled && Validation.GetHasError(ElectricityWidthTextBox)))
                    {
                        throw new Welvidor.Utils.ApplicationException("Please, check the entered values.");
                    }
                }
                else
                {
                    // In combine mode the width and depth boxes are disabled and their errors are
                    // ignored; only an enabled electricity width box is checked.
                    if (ElectricityWidthTextBox.IsEnabled && Validation.GetHasError(ElectricityWidthTextBox))
                    {
                        throw new Welvidor.Utils.ApplicationException("Please, check the entered values.");
                    }
                }
                
                // The button's caption decides between cancelling an ongoing creation and starting
                // a new one.
                if (ApplyButton.Content.ToString() == ViewmodelBase.mButtonStr_Cancel)
                {
                    horizElemViewModel.CancelCreation();
                }
                else
                {
                    this.CreateElement();
                }             
            }
            catch (Exception ex)
            {
                // Any failure, validation included, puts the caption back to the create text so
                // the next click starts a creation.
                this.ApplyButton.Content = ViewmodelBase.mButtonStr_Create;
                ErrorHandler.ShowErrorMessage(ex);
            }
        }

       /// <summary>
       /// The electricity width box and insulation combo need both enabled and Electricity to be
       /// true; the remaining check boxes and radios follow enabled directly.
       /// </summary>
       private void EnableButtons(bool enabled)
       {
            this.RoofInstallationCheckbox.IsEnabled = enabled;
            this.ElectricalCheckBox.IsEnabled = enabled;
            this.ElectricityWidthTextBox.IsEnabled = enabled && horizElemViewModel.Electricity;
            this.ElectricityInsulationTypeCombo.IsEnabled = enabled && horizElemViewModel.Electricity;
            this.ElectricalDeviceCheckBox.IsEnabled = enabled;
            this.InsertOptCombineRadio.IsEnabled = enabled;
            this.InsertOptFreeRadio.IsEnabled = enabled;

            // Width and depth come back only with the free insert option; combine mode keeps them
            // off.
            this.EnableWidthDepthControls(enabled && this.InsertOptFreeRadio.IsChecked == true);
        }

       /// <summary>
       /// Groups the four inputs that belong only to the free insert option, so that Refresh,
       /// EnableButtons and the radio handlers switch them together.
       /// </summary>
       private void EnableWidthDepthControls(bool enabled)
       {
           this.WidthTextBox.IsEnabled = enabled;
           this.DepthTextBox.IsEnabled = enabled;
           this.WidthButton.IsEnabled = enabled;
           this.DepthButton.IsEnabled = enabled;
       }

       /// <summary>
       /// Selecting combine turns width and depth input off at once, without waiting for a refresh.
       /// </summary>
       private void InsertOptCombineRadio_Click(object sender, RoutedEventArgs e)
       {
           this.EnableWidthDepthControls(false);
       }

       /// <summary>
       /// Selecting free makes width and depth editable again at once.
       /// </summary>
       private void InsertOptFreeRadio_Click(object sender, RoutedEventArgs e)
       {
           this.EnableWidthDepthControls(true);
       }
    }
}
