/*
 * Shows an exception's message in a message box titled with the application name and version from
 * AppConstants.
 */
using System;
using System.Windows;
using Zenrobex.BusinessLogic;

namespace Zenrobex.UI
{
    public class ErrorHandler
    {
        public ErrorHandler()
        {
        }
        public static void ShowErrorMessage(Exception ex)
        {
            MessageBox.Show(ex.Message, AppConstants.GetApplicationNameVersion());
        }
    }
}
