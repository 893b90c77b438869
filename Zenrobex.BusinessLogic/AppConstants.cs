/*
 * Holds the application's fixed names, its element length limits and the min/max bounds for each
 * rule name, and builds file paths from the installation directory and from Windows special
 * folders. GetApplicationLocalDataFilePath creates its folder as a side effect. GetCUIXFilePath
 * falls back through three locations, the last of which comes from GetDebugModeCuixFilePath.
 */
using System;
using System.Text;
using Welvidor.Utils;
using System.IO;

namespace Zenrobex.BusinessLogic
{
    public static class AppConstants
    {
        public const string ApplicationName = "Zenrobex Elements";
        public const string XDataApplicationName = "Zenrobex";
        public const string XDataVariableName = "data";

        public const string MagiCAD_CustomPartType = "Zenrobex element";
        public const string Zenrobex_CUIX_Filename = "ZenrobexMagi.cuix";
        public const string AutoCAD_DefaultLayer = "0";

        public const double MaxElementLength = 2450.0;
        public const double MinElementLength = 600.0;
        public const double CornerElementLength = 612.5;
        public const double CornerElementAdditionalLength = 50;
        public const double ConnectElementAdditionalLength = 40;
        public const double ConnectElementLength = 1225;
        static public string GetApplicationNameVersion()
        {
            Version appV = InstallationInfo.GetInstance().GetApplicationVersion();

            return string.Format("{0} {1}.{2}.{3}", ApplicationName, appV.Major, appV.Minor, appV.Build);
        }
        static public string GetApplicationLocalDataFilePath(string filename)
        {
            // Builds LocalApplicationData\Zenrobex Elements and creates that folder if it is
            // missing. With a null or empty filename the folder path itself is returned.
            StringBuilder path = new StringBuilder();
            path.Append(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));
            path.Append("\\");
            path.Append(ApplicationName);

            try
            {
                if (!Directory.Exists(path.ToString())) Directory.CreateDirectory(path.ToString());
            }
            catch (Exception e)
            {
                // Any I/O or access failure while creating the folder surfaces as the
                // Welvidor.Utils exception type, carrying only the original message.
                throw new Welvidor.Utils.ApplicationException(e.Message);
            }

            // The separator is added only with a name, so the folder-only result has no trailing
            // backslash.
            if (!string.IsNullOrEmpty(filename))
            {
                path.Append("\\");
                path.Append(filename);
            }
            return path.ToString();
        }
        static public string GetQmodelFilePath(string filename)
        {
            // Plain string concatenation, so the result keeps the literal ".." segment instead of
            // a resolved parent directory.
            return InstallationInfo.GetInstance().GetInstallationDirectory() + "\\..\\" + filename;
        }
        static public string GetDebugModeCuixFilePath(string filename)
        {
            // Goes two levels above the installation directory and then into a cuix folder, as the
            // last fallback of GetCUIXFilePath.
            return InstallationInfo.GetInstance().GetInstallationDirectory() + "\\..\\..\\cuix\\" + filename;
        }
        static public string GetCUIXFilePath()
        {
            string path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            // The folder and file name are spelled out here rather than built from ApplicationName
            // and Zenrobex_CUIX_Filename, so a change to those constants does not reach this path.
            path = Path.Combine(path, "Zenrobex Elements\\ZenrobexMagi.cuix");
            if (!File.Exists(path)) // not found so try another directory
            {
                path = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                path = Path.Combine(path, "Zenrobex Elements\\ZenrobexMagi.cuix");
                if (!File.Exists(path)) // if still not found then use the debug mode location
                    path = AppConstants.GetDebugModeCuixFilePath(AppConstants.Zenrobex_CUIX_Filename);
            }
            // The debug-mode path is returned without an existence check, so callers may receive a
            // path to a file that does not exist.
            return path;
        }

        static public void GetMinMaxByRuleName(out double min, out double max, string RuleName)
        {
            // A null or empty RuleName leaves both outputs NaN and does not throw. Any other name
            // not listed below throws System.ApplicationException, not the Welvidor.Utils type.
            // For example, "Width" yields 10..1000, and "ElectricityWidth" is the only rule whose
            // minimum is 0.
            min = Double.NaN;
            max = Double.NaN;
            if (RuleName != null && RuleName.Length > 0)
            {
                switch (RuleName)
                {
                    case "Width":
                        min = 10;
                        max = 1000;
                        break;
                    case "Depth":
                        min = 10;
                        max = 1500;
                        break;
                    case "WidthVertical":
                        min = 10;
                        max = 1500;
                        break;
                    case "DepthVertical":
                        min = 10;
                        max = 1500;
                        break;
                    case "ConnectElementWidth":
                        min = 10;
                        max = 1500;
                        break;
                    case "ConnectElementDepth":
                        min = 10;
                        max = 1500;
                        break;
                    case "ElectricityWidth":
                        min = 0;
                        max = 1500;
                        break;
                    default:
                        throw new System.ApplicationException("GetMinMaxByRuleName unknown rule name '" + RuleName + "'");
                }
            }
        }

        /// <summary>
        /// Unlike the members above, this is a mutable static field, so any code can change it at
        /// run time.
        /// </summary>
        public static int Min_Diff_Vertical_Depth_Conn_Depth = 39;

    }


}
