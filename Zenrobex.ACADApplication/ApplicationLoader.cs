/*
 * Runs when AutoCAD loads the assembly: configures log4net from a file beside the installed
 * assembly, loads the partial menu file, and subscribes to document creation and activation. Both
 * document events hand off to the palette's activation handler, so opening or switching drawings
 * refreshes the tabs and cancels any element creation in progress. Terminate removes the same two
 * handlers.
 */
using System;
using System.IO;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Runtime;
using Zenrobex.BusinessLogic;
using Zenrobex.UI;
using Welvidor.Utils;
using log4net.Config;
using System.Reflection;

namespace Zenrobex.ACADApplication
{
    public class ApplicationLoader : IExtensionApplication
    {
        public void Initialize()
        {
            // The config path is the installation directory plus the assembly's module file name
            // with ".log4net" appended, so a module named App.dll reads App.dll.log4net.
            XmlConfigurator.Configure(new Uri(InstallationInfo.GetInstance().GetInstallationDirectory() + "\\" + Assembly.GetExecutingAssembly().ManifestModule.Name + ".log4net"));

            string cuiFile = AppConstants.GetCUIXFilePath();
            if (File.Exists(cuiFile))
            {
                LoadCui(cuiFile);
            }
            else
            {
                ErrorHandler.ShowErrorMessage(new Welvidor.Utils.ApplicationException("Could not find ZenrobexMagi cuix file."));
            }

            Autodesk.AutoCAD.ApplicationServices.DocumentCollection docs = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;
            docs.DocumentActivated += new Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventHandler(callback_documentActivated);
            docs.DocumentCreated += new DocumentCollectionEventHandler(callback_documentCreated);
        }

        /// <summary>
        /// If the first load throws, the menu is unloaded and loaded again; an error from that
        /// retry is swallowed, so startup continues without the menu.
        /// </summary>
        private void LoadCui(string cuiFile)
        {
            try
            {
                try
                {
                    Autodesk.AutoCAD.ApplicationServices.Application.LoadPartialMenu(cuiFile);
                }
                catch (Exception)
                {
                    Autodesk.AutoCAD.ApplicationServices.Application.UnloadPartialMenu(cuiFile);
                    Autodesk.AutoCAD.ApplicationServices.Application.LoadPartialMenu(cuiFile);
                }
            }
            catch (Exception)
            {
            }
        }

        public void Terminate()
        {
            Autodesk.AutoCAD.ApplicationServices.DocumentCollection docs = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;
            // A new delegate built from the same instance and method compares equal, so -= removes
            // the handler added in Initialize.
            docs.DocumentActivated -= new Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventHandler(callback_documentActivated);
            docs.DocumentCreated -= new Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventHandler(callback_documentCreated);
        }

        private void callback_documentCreated(object sender,
                                              Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventArgs e)
        {
			if (e.Document == null)
				return; // Application is being closed
            // The palette set stays null until the palette is first shown, which makes the handler
            // return early; the null event args are never read by it.
            ACADPalette._ps_PaletteActivated(ACADPalette.GetPaletteSet(), null);
        }

        private void callback_documentActivated(object sender,
                                                Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventArgs e)
        {
			if (e.Document == null)
				return; // Application is being closed
            ACADPalette._ps_PaletteActivated(ACADPalette.GetPaletteSet(), null);
        }
    }
}
