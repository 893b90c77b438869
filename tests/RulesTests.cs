/*
 * Checks the rules the jobs rely on: reading element strings back into classes, XData storage,
 * handle lists, MagiCAD systems, settings loading, range rules and exception logging. Tests that
 * change shared state (environment variable, settings file) undo it in finally so later tests
 * start clean.
 */
using System;
using System.IO;
using System.Linq;
using Welvidor.ACADUtils;
using Xunit;
using Zenrobex.ACADApplication;
using Zenrobex.BusinessLogic;
using Zenrobex.BusinessLogic.Models;

namespace Zenrobex.Tests
{
    /// <summary>
    /// The rules the jobs rest on.
    /// </summary>
    public class RulesTests
    {
        [Fact]
        public void StoredElementsAreReadBackAsTheirClassesAndUnknownTypesThrow()
        {
            // DeSerialize picks the class from ObjectType; both corner kinds become CornerElement
            // and differ only in ProductType.
            ZenrobexElement cornerIn = ApplicationSelializer.DeSerialize(Drawing.Corner(true, false));
            ZenrobexElement cornerOut = ApplicationSelializer.DeSerialize(Drawing.Corner(false, false));
            ZenrobexElement vertical = ApplicationSelializer.DeSerialize(Drawing.Vertical(2450, true, false));

            Assert.IsType<CornerElement>(cornerIn);
            Assert.Equal(ProductTypes.CornerInElement, cornerIn.ProductType);
            Assert.IsType<CornerElement>(cornerOut);
            Assert.Equal(ProductTypes.CornerOutElement, cornerOut.ProductType);
            Assert.IsType<VerticalElement>(vertical);
            Assert.True(((VerticalElement)vertical).IsOnFloor);
            Assert.Equal(2450, vertical.Length);
            // A serialized element must deserialize back to the same class.
            Assert.IsType<VerticalElement>(ApplicationSelializer.DeSerialize(ApplicationSelializer.Serialize((VerticalElement)vertical)));
            // Assert.Throws needs exactly Exception, not a subclass, for an unknown ObjectType.
            Assert.Throws<Exception>(() => ApplicationSelializer.DeSerialize("{\"ObjectType\":\"Radiator\"},{}"));
        }

        [Fact]
        public void XDataKeepsLongValuesWholeAndIsEmptyWithoutData()
        {
            // 70 repeats of ten digits give a 700-character value.
            string value = string.Concat(Enumerable.Repeat("0123456789", 70));
            string handle = Drawing.AddEntity(value);

            Assert.Equal(value, XDataUtils.GetXData(handle, AppConstants.XDataApplicationName, AppConstants.XDataVariableName));
            Assert.Equal("", XDataUtils.GetXData(Drawing.AddEntity(), AppConstants.XDataApplicationName, AppConstants.XDataVariableName));
        }

        [Fact]
        public void HandlesListDropsEmptyAndZeroHandlesAndSortsTheRest()
        {
            // The double space yields an empty token and "0" is a zero handle; both are dropped,
            // leaving two handles, sorted.
            var list = new AcadHandlesList("2F  0 1A");

            Assert.Equal(2, list.Count);
            Assert.Equal("1A 2F", list.GetAcadHandlesString());
        }

        [Fact]
        public void SystemsComeFromTheOpenMagiCADProject()
        {
            MagiComUtils magiCAD = MagiComUtils.GetMagiComUtilsInstance();
            // The stub project sits two directories above the test output folder.
            string sampleProject = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "stubs", "MagiCAD", "sample-project.txt");
            try
            {
                // With the variable unset, MagiCAD counts as not loaded.
                Environment.SetEnvironmentVariable(MagiCOM.ProjectFileVariable, null);
                Assert.False(magiCAD.IsMagiCADLoaded());

                Environment.SetEnvironmentVariable(MagiCOM.ProjectFileVariable, sampleProject);
                Assert.True(magiCAD.IsMagiCADLoaded());
                Assert.Equal(new[] { "1", "2" }, magiCAD.GetSystems("Heating").Select(s => s.ID));
                Assert.Equal(new[] { "HS1 Radiator heating", "HS2 Floor heating" }, magiCAD.GetSystems("Heating").Select(s => s.Title));
                // An unknown system kind throws ArgumentException.
                Assert.Throws<ArgumentException>(() => magiCAD.GetSystems("Cooling"));
            }
            finally
            {
                Environment.SetEnvironmentVariable(MagiCOM.ProjectFileVariable, null);
            }
        }

        [Fact]
        public void UnreadableSettingsFileReportsItsCause()
        {
            string settingsFile = AppConstants.GetApplicationLocalDataFilePath("Settings.data");
            // Truncated JSON, so reading the settings fails.
            File.WriteAllText(settingsFile, "{\"mWidth\":");
            try
            {
                var error = Assert.Throws<Welvidor.Utils.ApplicationException>(() => GeneralSettings.GetInstance());
                Assert.StartsWith("Reading settings failed.", error.Message);
            }
            finally
            {
                // Removing the broken file keeps later GetInstance calls from failing.
                File.Delete(settingsFile);
            }
        }

        [Fact]
        public void RangeRulesAreUnsetWithoutANameAndUnknownNamesThrow()
        {
            double min, max;
            AppConstants.GetMinMaxByRuleName(out min, out max, "");

            Assert.True(double.IsNaN(min) && double.IsNaN(max));
            // An unknown rule name throws System.ApplicationException, a different type from the
            // Welvidor one.
            Assert.Throws<System.ApplicationException>(() => AppConstants.GetMinMaxByRuleName(out min, out max, "Height"));
        }

        [Fact]
        public void ApplicationExceptionWritesItsMessageToTheLog()
        {
            // Initialize configures the log before the exception is created.
            new ApplicationLoader().Initialize();
            // The GUID keeps the message unique, so text left from earlier runs cannot satisfy the
            // check.
            string message = "Zenrobex test message " + Guid.NewGuid();

            // Only constructing the exception, never throwing it, must already log the message.
            new Welvidor.Utils.ApplicationException(message);

            // FileShare.ReadWrite allows reading while the logger still holds the file open.
            using (var log = new FileStream(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Zenrobex.log"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                Assert.Contains(message, new StreamReader(log).ReadToEnd());
        }
    }
}
