using System;
using System.Globalization;
using System.IO;
using System.Threading;
using log4net;
using Xunit;
using Zenrobex.ACADApplication;
using Zenrobex.BusinessLogic;

namespace Zenrobex.Tests
{
    /// <summary>
    /// The jobs that run here: loading the plug-in, MOELBOM's bill of materials and measuring.
    /// </summary>
    public class JobsTests
    {
        [Fact]
        public void LoadingThePluginConfiguresTheLogAndLoadsTheMenu()
        {
            // The loader reports to the console, so output is captured here and restored in
            // finally even if Initialize throws.
            var commandLine = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(commandLine);
            try
            {
                var loader = new ApplicationLoader();
                loader.Initialize();
                loader.Terminate();
            }
            finally
            {
                Console.SetOut(console);
            }

            Assert.Contains("Customization file loaded successfully. Customization Group: ZENROBEXMAGI", commandLine.ToString());
            // The log4net repository for the loader's assembly has to be configured by Initialize.
            Assert.True(LogManager.GetRepository(typeof(ApplicationLoader).Assembly).Configured);
        }

        [Fact]
        public void BillOfMaterialsWritesOneRowPerGroupWithItsCounts()
        {
            // Six entities, the last with no element data. The two verticals (2450 and 250) share
            // a row: total 2700, two elements, one on the floor.
            string selection = string.Join(" ",
                Drawing.AddEntity(Drawing.Vertical(2450, true, true)),
                Drawing.AddEntity(Drawing.Vertical(250, false, true)),
                Drawing.AddEntity(Drawing.Connect(350, 210)),
                Drawing.AddEntity(Drawing.Corner(true, true)),
                Drawing.AddEntity(Drawing.Corner(false, false)),
                Drawing.AddEntity());

            string[] rows = Drawing.ExportBillOfMaterials(selection);

            // The sheet ends with a blank row and the footnote that explains the asterisk on the
            // vertical count.
            Assert.Equal(new[]
            {
                "Element (size)\tElement length\tCount\tTotal length\tElectricity\tElectric devices\tElements\tRoof installation\tOn floor",
                "Vertical (170x350)\t\t2*\t2700\t\t\t2\tX\t1",
                "Connect (210x350)\t1225\t1\t1225\t\t\t1\t\t",
                "Corner-in (210x350)\t1225\t1\t1225\t\t\t1\tX\t",
                "Corner-out (210x350)\t1225\t1\t1225\t\t\t1\t\t",
                "\t\t\t\t\t\t\t\t",
                "\t\t*) Number of full elements of 2450mm.\t\t\t\t\t\t",
            }, rows);
        }

        [Fact]
        public void BillOfMaterialsGivesEachConnectTypeItsOwnRow()
        {
            // Same connect type but different sizes, so the name shows depth x width and splits
            // them into two rows.
            string selection = Drawing.AddEntity(Drawing.Connect(350, 210)) + " " + Drawing.AddEntity(Drawing.Connect(400, 250));

            string[] rows = Drawing.ExportBillOfMaterials(selection);

            Assert.Equal("Connect (210x350)\t1225\t1\t1225\t\t\t1\t\t", rows[1]);
            Assert.Equal("Connect (250x400)\t1225\t1\t1225\t\t\t1\t\t", rows[2]);

            // Only the electricity flag differs from the plain connect.
            string electric = Drawing.Connect(350, 210).Replace("\"mElectricity\":false", "\"mElectricity\":true");
            rows = Drawing.ExportBillOfMaterials(string.Join(" ", Drawing.AddEntity(electric), Drawing.AddEntity(Drawing.Connect(350, 210)), Drawing.AddEntity(electric)));

            Assert.Equal("Connect (210x350)\t1225\t1\t1225\t\t\t1\t\t", rows[1]);
            // The two electric connects group together: count 2 and total 2 × 1225 = 2450, with
            // the electricity column filled. The plain connect, typed second, still comes first.
            Assert.Equal("Connect (210x350)\t1225\t2\t2450\tEI30/0\t\t2\t\t", rows[2]);
        }

        [Fact]
        public void BillOfMaterialsWithNothingSelectedMakesNoWorkbook()
        {
            // An empty selection must leave no Book1.txt behind.
            Assert.Null(Drawing.ExportBillOfMaterials(""));
        }

        [Fact]
        public void BillOfMaterialsThatFailsKeepsTheUsersCulture()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            File.Delete("Book1.txt");
            // A directory under the output name makes writing the sheet fail.
            Directory.CreateDirectory("Book1.txt");
            try
            {
                // fi-FI uses a comma decimal separator, so the test can see whether the export
                // leaves a changed culture in place after it fails.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("fi-FI");
                Console.SetIn(new StringReader(Drawing.AddEntity(Drawing.Corner(true, false)) + "\n"));

                new ExportBOMtoExcel().Export();

                Assert.Equal("fi-FI", Thread.CurrentThread.CurrentCulture.Name);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
                // The directory must go, or later exports fail too.
                Directory.Delete("Book1.txt");
            }
        }

        [Fact]
        public void MeasuredWidthIsRoundedUpToTheNextCentimetre()
        {
            Console.SetIn(new StringReader("1234\n"));

            // 1234 rounds up to the next multiple of 10, giving 1240.
            Assert.Equal(1240, MeasureAssistant.MeasureWidth());
        }
    }
}
