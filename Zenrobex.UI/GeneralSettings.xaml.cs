/*
 * Code-behind for the general settings panel, whose DataContext is a GeneralSettingsViewModel
 * whose properties read and write the shared GeneralSettings instance. Refresh forwards to the
 * view model. Apply refuses to continue while any of the four element dimension boxes, or the
 * enabled electricity width box, shows a validation error. It then calls SaveSettings on that
 * shared instance and reports any failure through ErrorHandler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Zenrobex.UI.ViewModels;
using Zenrobex.BusinessLogic.Models;

namespace Zenrobex.UI
{
    /// <summary>
    /// Interaction logic for GeneralSettings.xaml
    /// </summary>
    public partial class GeneralSettings : UserControl
    {
        public GeneralSettings()
        {
            InitializeComponent();
            // Property edits go straight into the GeneralSettings singleton through this view
            // model, so Apply only has to call SaveSettings.
            this.DataContext = new GeneralSettingsViewModel();
        }

        /// <summary>
        /// The cast relies on the DataContext still being the GeneralSettingsViewModel set in the
        /// constructor.
        /// </summary>
        public void Refresh()
        {
            ((GeneralSettingsViewModel)this.DataContext).Refresh();
        }
          
        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Validation.GetHasError(this.HorizontalElementWidthTextBox)
                    || Validation.GetHasError(this.HorizontalElementDepthTextBox)
                    || Validation.GetHasError(this.VerticalElementWidthTextBox)
                    || Validation.GetHasError(this.VerticalElementDepthTextBox)
                    || (ElectricityWidthTextBox.IsEnabled && Validation.GetHasError(ElectricityWidthTextBox)))
                {
                    throw new Welvidor.Utils.ApplicationException("Please, check the entered values.");
                }              

                // Reached only when no checked box has an error; any exception from saving is
                // shown by the catch below.
                Zenrobex.BusinessLogic.Models.GeneralSettings.GetInstance().SaveSettings();               
            }
            catch (Exception ex)
            {
                ErrorHandler.ShowErrorMessage(ex);
            }
        }  
    }
}
