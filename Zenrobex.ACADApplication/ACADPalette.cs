/*
 * Registers AutoCAD commands that open a docked palette with five tabs (general settings and four
 * element kinds), create elements from those tabs, edit a picked element and export a bill of
 * materials. The palette and its tab controls live in static fields that InitializePalette builds
 * once, on first demand through ShowPalette. The show and edit commands go through ShowPalette
 * before touching a tab, and act only when it returns true. The ribbon commands show a tab and
 * then queue a second create command. They set a flag so that the activation handler still
 * refreshes the tabs but skips the cancellation of creation it would otherwise run.
 */
using System;
using System.Windows.Controls;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using Zenrobex.BusinessLogic;
using Zenrobex.BusinessLogic.Models;
using Zenrobex.UI;
using Welvidor.Utils;
using Zenrobex.ACADApplication.Properties;
using System.Drawing;

namespace Zenrobex.ACADApplication
{
    using GeneralSettings = Zenrobex.UI.GeneralSettings;
    using HorizontalElement = Zenrobex.UI.HorizontalElement;
    using VerticalElement = Zenrobex.UI.VerticalElement;

    public class ACADPalette
    {
        /// <summary>
        /// Returns null until InitializePalette has built the palette; the loader's document
        /// callbacks pass this value to the activation handler.
        /// </summary>
        public static PaletteSet GetPaletteSet()
        {
            return _ps;
        }

        /// <summary>
        /// Each value is the position at which InitializePalette adds that tab, passed straight to
        /// PaletteSet.Activate; reordering the AddVisual calls without renumbering these would open
        /// the wrong tab.
        /// </summary>
        enum PaletteTabIndex
        {
            General = 0,
            CornerIn = 1,
            CornerOut = 2,
            Vertical = 3,
            Horizontal = 4
        }

        /// <summary>
        /// Null means the palette is not built yet or the last build failed; ShowPalette tries the
        /// build again on every call while it is null.
        /// </summary>
        static PaletteSet _ps = null;

        static GeneralSettings GeneralTabSettings;
        static CornerInElement cornerInElementTab;
        static CornerOutElement cornerOutElementTab;
        static HorizontalElement horizontalElementTab;
        static VerticalElement verticalElementTab;

        /// <summary>
        /// The ribbon commands set this just before showing the palette. The next call of
        /// _ps_PaletteActivated, from any source, clears it and skips cancelling creation, so the
        /// create command queued right after is not cancelled.
        /// </summary>
        static bool mRibbonbarCommandSend = false;

        /// <summary>
        /// Gathers the tab controls in the same order they are added to the palette.
        /// </summary>
        private static System.Collections.Generic.List<UserControl> ElementTabs = new System.Collections.Generic.List<UserControl>();

        [CommandMethod("MOELGS")]
        public static void CommandGeneral()
        {
            if (ACADPalette.ShowPalette(PaletteTabIndex.General))
            {
                // Refresh is reached only when the palette exists, so the settings tab has been
                // built by then.
                GeneralTabSettings.Refresh();
            }
        }

        [CommandMethod("MOELCreateCornerInElementCommand")]
        public static void CreateCornerInCommand()
        {
            _ps.KeepFocus = false;
            cornerInElementTab.CreateElement();
        }

        [CommandMethod("MOELCreateCornerOutElementCommand")]
        public static void CreateCornerOutCommand()
        {
            _ps.KeepFocus = false;
            cornerOutElementTab.CreateElement();
        }

        [CommandMethod("MOELCreateHorizontalElementCommand")]
        public static void CreateHorizontalCommand()
        {
            // Unlike the corner commands, this leaves KeepFocus as ShowPalette last set it.
            horizontalElementTab.CreateElement();
        }

        [CommandMethod("MOELCreateVerticalElementCommand")]
        public static void CreateVerticalCommand()
        {
            verticalElementTab.CreateElement();
        }

        [CommandMethod("MOELCI")]
        public static void CommandCornerIn()
        {
            // The flag is set before ShowPalette so that an activation handled during the show
            // keeps creation alive.
            mRibbonbarCommandSend = true;
            if (ACADPalette.ShowPalette(PaletteTabIndex.CornerIn))
            {
                // SendStringToExecute queues the command to run after this one ends. The leading
                // underscore calls it by its global name, the CR/LF acts as Enter, and the last
                // argument echoes it on the command line.
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute(
                        "_MOELCreateCornerInElementCommand\r\n", false, false, true);
            }
        }

        [CommandMethod("MOELCO")]
        public static void CommandCornerOut()
        {
            mRibbonbarCommandSend = true;
            if (ACADPalette.ShowPalette(PaletteTabIndex.CornerOut))
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute(
                    "_MOELCreateCornerOutElementCommand\r\n", false, false, true);
            }
        }

        [CommandMethod("MOELV")]
        public static void CommandVertical()
        {
            mRibbonbarCommandSend = true;
            if (ACADPalette.ShowPalette(PaletteTabIndex.Vertical))
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute(
                    "_MOELCreateVerticalElementCommand\r\n", false, false, true);
            }
        }

        [CommandMethod("MOELH")]
        public static void CommandHorizontal()
        {
            mRibbonbarCommandSend = true;
            if (ACADPalette.ShowPalette(PaletteTabIndex.Horizontal))
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute(
                    "_MOELCreateHorizontalElementCommand\r\n", false, false, true);
            }
        }

        [CommandMethod("MOELEdit")]
        public static void CommandEdit()
        {
            SelectorRetVal retVal = default(SelectorRetVal);
            // A null result means no element came back, and the command does nothing.
            var element = ElementsSelector.SelectZenrobexElement("Select Zenrobex element:", ref retVal);
            if (element == null)
            {
                return;
            }
            switch (element.ProductType)
            {
                // Each case shows the matching tab first and loads the element only if the palette
                // could be shown.
                case ProductTypes.CornerInElement:
                    // The tab is shown before the element is set, because activating the palette
                    // refreshes and cancels creation on all tabs; a palette that cannot be built
                    // has no tab to set.
                    if (ACADPalette.ShowPalette(PaletteTabIndex.CornerIn))
                        cornerInElementTab.SetElement(element);
                    break;
                case ProductTypes.CornerOutElement:
                    if (ACADPalette.ShowPalette(PaletteTabIndex.CornerOut))
                        cornerOutElementTab.SetElement(element);
                    break;
                case ProductTypes.HorizontalElement:
                    if (ACADPalette.ShowPalette(PaletteTabIndex.Horizontal))
                        horizontalElementTab.SetElement(element);
                    break;
                case ProductTypes.VerticalElement:
                // Connect elements are edited on the vertical tab; product types not listed here
                // are ignored.
                case ProductTypes.ConnectElement:
                    if (ACADPalette.ShowPalette(PaletteTabIndex.Vertical))
                        verticalElementTab.SetElement(element);
                    break;
            }
        }

        [CommandMethod("MOELBOM")]
        public static void CommandExportBillOfMaterials()
        {
            // Any failure during export is reported in a message instead of escaping the command.
            try
            {
                ExportBOMtoExcel exportBom = new ExportBOMtoExcel();
                exportBom.Export();
            }
            catch (System.Exception e)
            {
                UI.ErrorHandler.ShowErrorMessage(e);
            }
        }

        /// <summary>
        /// Builds the tab controls, then the palette set, returning false with a message if either
        /// stage throws. Returns true at once when the palette already exists.
        /// </summary>
        private static bool InitializePalette()
        {
            if (_ps != null)
            {
                return true;
            }
            try
            {
                // Any exception from a tab constructor is reported as the host add-in not being
                // loaded or its project not being active.
                GeneralTabSettings = new GeneralSettings();
                cornerInElementTab = new CornerInElement();
                cornerOutElementTab = new CornerOutElement();
                verticalElementTab = new VerticalElement();
                horizontalElementTab = new HorizontalElement();
            }
            catch (Exception)
            {
                UI.ErrorHandler.ShowErrorMessage(new Welvidor.Utils.ApplicationException("MagiCAD is not loaded or MagiCAD project is not active."));
                return false;
            }

            try
            {
                _ps = new PaletteSet(AppConstants.GetApplicationNameVersion());
                _ps.Size = new Size(400, 600);
                _ps.DockEnabled = (DockSides.Left | DockSides.Right);

                // Tabs are added in PaletteTabIndex order. The handler is attached last, once
                // every tab exists, since it refreshes all of them.
                ElementTabs.Add(GeneralTabSettings);
                _ps.AddVisual(Resources.GeneralTabTitle, GeneralTabSettings);
               
                ElementTabs.Add(ACADPalette.cornerInElementTab);
                _ps.AddVisual(Resources.CornerInTabTitle, ACADPalette.cornerInElementTab);
                
                ElementTabs.Add(ACADPalette.cornerOutElementTab);
                _ps.AddVisual(Resources.CornerOutTabTitle, ACADPalette.cornerOutElementTab);
                
                ElementTabs.Add(ACADPalette.verticalElementTab);
                _ps.AddVisual(Resources.VerticalTabTitle, ACADPalette.verticalElementTab);
                
                ElementTabs.Add(ACADPalette.horizontalElementTab);
                _ps.AddVisual(Resources.HorizontalTabTitle, ACADPalette.horizontalElementTab);
                _ps.PaletteActivated += new PaletteActivatedEventHandler(_ps_PaletteActivated);
            }
            catch (Exception)
            {
                // Clearing _ps makes the next ShowPalette run the whole build again, tabs
                // included.
                _ps = null;
                UI.ErrorHandler.ShowErrorMessage(new Welvidor.Utils.ApplicationException("Failed to initialize Zenrobex palette window."));
                return false;
            }
            return true;
        }

        private static bool ShowPalette(PaletteTabIndex index)
        {
            // show stays true when the palette already exists; otherwise it takes the build
            // result. For example, a failed first build leaves _ps null and returns false, and a
            // later call builds again.
            bool show = true;
            if (_ps == null)
            {
                show = InitializePalette();
            }

            if (_ps != null)
            {
                if (show)
                {
                    _ps.Visible = true; // Show as window
                    _ps.Activate((int)index); // Set active tab
                    _ps.KeepFocus = false; // Do not leave palette window focused.
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Refreshes every tab, then cancels creation on the four element tabs unless a ribbon
        /// command has just set the flag. The loader also calls it directly with null event args.
        /// Before the palette is built it passes null, the cast yields null, and the method returns
        /// without touching the unbuilt tabs.
        /// </summary>
        public static void _ps_PaletteActivated(object s, PaletteActivatedEventArgs e)
        {
            PaletteSet p = (PaletteSet)s;
            if (p == null)
            {
                return; // Already destroyed
            }

            GeneralTabSettings.Refresh();
            cornerInElementTab.Refresh();
            cornerOutElementTab.Refresh();
            verticalElementTab.Refresh();
            horizontalElementTab.Refresh();

            // If palette comes from Ribbon bar, do not cancel command.
            if (mRibbonbarCommandSend)
            {
                // Clearing the flag here spares only this one activation; later activations cancel
                // creation again.
                mRibbonbarCommandSend = false;
                return;
            }

            cornerInElementTab.CancelCreation();
            cornerOutElementTab.CancelCreation();
            verticalElementTab.CancelCreation();
            horizontalElementTab.CancelCreation();
        }
    }
}
