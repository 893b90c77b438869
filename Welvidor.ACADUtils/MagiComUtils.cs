namespace Welvidor.ACADUtils
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Media.Media3D;
    using System.IO;
    using System.Xml;
    using System.ComponentModel;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Media;
    using System.Globalization;


    public class MagiComUtils
    {
        /// <summary>
        /// Reference to MagiCOM object
        /// </summary>
        private MagiCOM mc = new MagiCOM();

        /// <summary>
        /// MagiComUtils singleton instance
        /// </summary>
        private static MagiComUtils zMagiComUtils;

        private MagiComUtils()
        {
        }

        /// <summary>
        /// Get MagiComUtils singleton instance
        /// </summary>
        /// <returns>MagiComUtils singleton instance</returns>
        public static MagiComUtils GetMagiComUtilsInstance()
        {
            // Creation is not locked, so the single instance holds only when first use happens on
            // one thread.
            if (zMagiComUtils == null)
            {
                zMagiComUtils = new MagiComUtils();
            }
            return zMagiComUtils;
        }

        /// <summary>
        /// Get version of currently loaded MagiCAD
        /// </summary>
        /// <returns>Version number</returns>
        public int GetVersion()
        {
            return mc.GetVersion();
        }

        /// <summary>
        /// Read attributes from MagiCAD part
        /// </summary>
        /// <typeparam name="T">Attribute type</typeparam>
        /// <param name="_handle">Handle of the MagiCAD part</param>
        /// <param name="_name">Attibutes name</param>
        /// <returns>Attribute value</returns>
        public T GetPartAttribute<T>(string _handle, string _name)
        {
            return GetPartAttribute<T>(_handle, _name, default(T));
        }
        public T GetPartAttribute<T>(string _handle, string _name, T _default_value)
        {
            string result = null;
            // Only a return of 0 counts as success; any other code, or a missing attribute, yields
            // the caller's default instead of throwing.
            if (mc.GetPartAtt(_handle, _name, out result) == 0)
            {
                // The raw string is converted with the type's TypeConverter, which uses the
                // current culture, so numeric text that does not parse throws from here rather
                // than falling back to the default.
                System.ComponentModel.TypeConverter converter = TypeDescriptor.GetConverter(typeof(T));
                if (converter != null)
                    return (T)converter.ConvertFromString(result);
            }
            return _default_value;
        }


        /// <summary>
        /// Set attributes to MagiCAD part
        /// </summary>
        /// <typeparam name="T">Attribute type</typeparam>
        /// <param name="_handle">Handle of the MagiCAD Part</param>
        /// <param name="_name">Attribute name</param>
        /// <param name="_value">Attribute value</param>
        /// <returns>Operation result (0 if success)</returns>
        public int SetPartAttribute<T>(string _handle, string _name, T _value)
        {
            int result = -1;
            // Points and vectors are sent as three separate coordinates through the point call;
            // every other type goes through ToString, so a null value throws before MagiCOM is
            // called.
            if (_value is System.Windows.Media.Media3D.Point3D)
            {
                System.Windows.Media.Media3D.Point3D point = (System.Windows.Media.Media3D.Point3D)((object)_value);
                result = mc.SetPartAttPoint(_handle, _name, point.X, point.Y, point.Z);
            }
            else if (_value is System.Windows.Media.Media3D.Vector3D)
            {
                System.Windows.Media.Media3D.Vector3D vector = (System.Windows.Media.Media3D.Vector3D)((object)_value);
                result = mc.SetPartAttPoint(_handle, _name, vector.X, vector.Y, vector.Z);
            }
            else
            {
                // ToString here follows the current culture, so a double may be written with a
                // comma decimal separator; numeric values that must be culture-neutral need to be
                // passed already formatted as strings.
                result = mc.SetPartAtt(_handle, _name, _value.ToString());
            }
            return result;
        }


        /// <summary>
        /// Fill MagiCOM qModel binary variable with data from a stream
        /// </summary>
        /// <param name="ivar">variable number</param>
        /// <param name="data_stream">Stream where the data is loaded from</param>
        /// <returns>operation result (0 - OK)</returns>
        public int BinVariableSetData(int ivar, Stream data_stream)
        {
            int result = -1;
            // The variable is sized to the full stream length before any chunk is written, so the
            // stream must be readable from its current position to the end; a stream already
            // partly read sends fewer bytes than the declared size.
            mc.SetBinVariableSize(ivar, (int)(data_stream.Length));
            byte[] array = new byte[8192];
            int nbytes = (int)data_stream.Length;
            int address = 0;
            while (nbytes > 0)
            {
                // Each chunk is at most 8192 bytes and is sent as two uppercase hex digits per
                // byte, so a full chunk becomes a 16384-character string; address counts raw
                // bytes, not hex characters.
                int len = data_stream.Read(array, 0, array.Length);
                // A short or empty read ends the loop early and still returns 0, so a stream
                // shorter than its reported Length leaves the tail of the variable unwritten
                // without an error.
                if (len <= 0)
                {
                    break;
                }
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                for (int i = 0; i < len; ++i)
                {
                    sb.Append(String.Format("{0:X2}", (array[i])));
                }
                result = mc.SetBinVariableData(ivar, address, sb.ToString());
                // The first failing chunk returns the MagiCOM error code at once; chunks already
                // written stay in the variable and are not freed here.
                if (result != 0)
                {
                    return result;
                }
                address += len;
                nbytes -= len;
            }
            // An empty stream never enters the loop and reports success with a zero-sized
            // variable.
            result = 0;
            return result;
        }
        public int BinVariableSetData(int ivar, string filename)
        {
            using (FileStream fs = System.IO.File.OpenRead(filename))
            {
                int ret = BinVariableSetData(ivar, fs);
                fs.Close();
                return ret;
            }
        }

        /// <summary>
        /// Free MagiCOM binary variable
        /// </summary>
        /// <param name="ivar">Variable number</param>
        /// <returns>operation result (0 - OK)</returns>
        public int BinVariableFree(int ivar)
        {
            return mc.FreeBinVariable(ivar);
        }

        /// <summary>
        /// Get MagiCAD Package Main part handle as string.
        /// </summary>
        /// <param name="PartHandle">Friendly part's handle</param>
        /// <returns>Package Main Part handle as string</returns>
        public string GetMainPartAtt(string PartHandle)
        {
            return GetPartAttribute<string>(PartHandle, "/part/package/mainpart", "");
        }
        public AcadHandlesList GetPackageList(string mainPartHandle)
        {
            return new AcadHandlesList(GetPartAttribute<string>(mainPartHandle, "/Part/Package/PartList",""));
        }
        public void SetPackageList(string mainPartHandle, AcadHandlesList partHandles)
        {
            SetPartAttribute<string>(mainPartHandle, "/Part/Package/PartList", partHandles.GetAcadHandlesString());
        }
        /// <summary>
        /// Builds a CreatePart XML request and returns the new part's handle; the handle stays
        /// empty if MagiCOM fills nothing in.
        /// </summary>
        public string CreateAirTerminalDevice(string QPDClassName, string UserCode, string ProductFamilyKey, string ProductKey, string PartTypeDefine, string SystemID, Point3D Pos, Vector3D Dir, Vector3D Nor, double AirFlow_l_s, int GrilleAngle_deg, int CollarLength_mm)
        {
            StringBuilder b = new StringBuilder();
            XmlWriter w = System.Xml.XmlWriter.Create(b);
            w.WriteStartElement("CreatePart"); {
                w.WriteStartElement("QPDClass");
                w.WriteElementString("Name", QPDClassName);
                w.WriteEndElement();
                w.WriteElementString("Usercode", UserCode);
                w.WriteElementString("Productfamilykey", ProductFamilyKey);
                w.WriteElementString("Productkey", ProductKey);
                w.WriteStartElement("Part"); {
                    w.WriteStartElement("Type");
                    w.WriteElementString("Define", PartTypeDefine);
                    w.WriteEndElement();
                    w.WriteStartElement("System");
                    w.WriteElementString("ID", SystemID);
                    w.WriteEndElement();
                    w.WriteStartElement("Position");
                    w.WriteElementString("WCS", POrVTostring(Pos));
                    w.WriteEndElement();
                    w.WriteStartElement("Direction");
                    w.WriteElementString("WCS", POrVTostring(Dir));
                    w.WriteEndElement();
                    w.WriteStartElement("Normal");
                    w.WriteElementString("WCS", POrVTostring(Nor));
                    w.WriteEndElement();
                    w.WriteStartElement("qv_set");
                    // Air flow uses invariant culture so the decimal separator is always a dot,
                    // e.g. 12.5 l/s is written as "12.5".
                    w.WriteElementString("ls", AirFlow_l_s.ToString(CultureInfo.InvariantCulture));
                    w.WriteEndElement();
                    // Zero or negative grille angle and collar length are left out of the request
                    // entirely rather than sent as 0.
                    if (GrilleAngle_deg>0)
                    w.WriteElementString("GrilleAngle", GrilleAngle_deg.ToString());
                    if (CollarLength_mm>0)
                    w.WriteElementString("CollarLength", CollarLength_mm.ToString());
                }
                w.WriteEndElement();
            }
            w.WriteEndElement();
            w.Flush();
            w.Close();
            string Handle = "";
            mc.CreatePart(b.ToString(), out Handle);
            return Handle;
        }
        public string CreateCustomObject(string SystemID, Point3D Pos, Vector3D Dir, Vector3D Nor, string CustomPartType, string ProductCode, string LayerName)
        {
            StringBuilder b = new StringBuilder();
            XmlWriter w = System.Xml.XmlWriter.Create(b);
            w.WriteStartElement("CreatePart"); {
                w.WriteStartElement("Part"); {
                    w.WriteStartElement("Type");
                    w.WriteElementString("Define", "EWAPART_CUSTOM");
                    w.WriteEndElement();
                    w.WriteStartElement("System");
                    w.WriteElementString("ID", SystemID);
                    w.WriteEndElement();
                    w.WriteStartElement("Position");
                    w.WriteElementString("WCS", POrVTostring(Pos));
                    w.WriteEndElement();
                    w.WriteStartElement("Direction");
                    w.WriteElementString("WCS", POrVTostring(Dir));
                    w.WriteEndElement();
                    w.WriteStartElement("Normal");
                    w.WriteElementString("WCS", POrVTostring(Nor));
                    w.WriteEndElement();
                    // An empty custom part type falls back to "Special"; an empty product code
                    // makes the IFC class "Special" and omits the Productcode element.
                    w.WriteElementString("CustomPartType", string.IsNullOrEmpty(CustomPartType) ? "Special" : CustomPartType);
                    w.WriteElementString("ifcClassType", string.IsNullOrEmpty(ProductCode) ? "Special" : ProductCode);
                    if (!string.IsNullOrEmpty(ProductCode)) w.WriteElementString("Productcode", ProductCode);
                    w.WriteStartElement("Geometry");
                    w.WriteStartElement("Layer");
                    w.WriteElementString("Name", LayerName);
                    w.WriteEndElement();
                    w.WriteEndElement(); // Geometry
                }
                w.WriteEndElement();
            }
            w.WriteEndElement();
            w.Flush();
            w.Close();
            string Handle = "";
            mc.CreatePart(b.ToString(), out Handle);
            return Handle;
        }
        public void SetGeometryForCustomObject(string PartHandle, Stream QModelStream, string QModelParams)
        {
            // Variable 1 is used for the geometry because 0 is kept for database file paths; the
            // data must be loaded before the binvar attribute points at it.
            int fileVarNo = 1; // varNo 0 is reserved for database file paths
            // A failed load or attach throws once the variable is freed; the result of freeing is
            // ignored.
            int result = BinVariableSetData(fileVarNo, QModelStream);
            if (result == 0)
                result = SetPartAttribute<int>(PartHandle, "/Part/Geometry/Source[0]/QModel/binvar", fileVarNo);
            string lastCall = mc.GetLastCallString();
            // The variable is freed right after the attribute is set, so the part is expected to
            // take the geometry at that moment; the optional parameters are applied afterwards.
            BinVariableFree(fileVarNo);
            if (result != 0)
                throw new ArgumentException("Can't set QModelStream geometry to part " + PartHandle + " " + lastCall);
            if (!string.IsNullOrEmpty(QModelParams))
            {
                SetPartAttribute<string>(PartHandle, "/Part/Geometry/Source[0]/QModel/Params", QModelParams);
            }
        }
        public void SetGeometryForCustomObject(string PartHandle, string FileName, string QModelParams)
        {
            using (FileStream fs = System.IO.File.OpenRead(FileName))
            {
                SetGeometryForCustomObject(PartHandle, fs, QModelParams);
                fs.Close();
            }
        }
        public void ErasePart(AcadHandlesList partHandles)
        {
            StringBuilder b = new StringBuilder();
            XmlWriter w = System.Xml.XmlWriter.Create(b);
            w.WriteStartElement("Erasepart");
            w.WriteElementString("PartList", partHandles.GetAcadHandlesString());
            w.WriteEndElement();
            w.Flush();
            w.Close();
            mc.ErasePart(b.ToString());
        }

        /// <summary>
        /// Check if MagiCAD is loaded with IsLoaded and has a project open by GetPartAttribute("", /dwg/epjfilename).
        /// </summary>
        /// <param name="_VersionNumber">Minimum version; not checked if not greater than zero</param>
        /// <returns>True if is loaded and project open, false otherwise.</returns>
        public bool IsMagiCADLoaded(int _VersionNumber = 0)
        {
            // The version check runs only when a positive minimum is given, e.g. 0 skips it.
            if (!mc.IsLoaded()) return false;
            if ((_VersionNumber > 0) && (mc.GetVersion() < _VersionNumber)) return false;
            //! Get MagiCAD project name to make sure MagiCAD is loaded and project open
            mc.LogErrors = false;
            // A project counts as open only when the project file name attribute is non-empty.
            bool isMagiCADLoadedAndProjectOpen = !string.IsNullOrEmpty(GetPartAttribute<string>("", "/dwg/epjfilename", ""));
            mc.LogErrors = true;
            return isMagiCADLoadedAndProjectOpen;
        }
        /// <summary>
        /// Disable .pvw and .pv1 project file read/write checks.
        /// Saving the file does not happen with MagiCAD application save, but you may experience problems if multiple processes
        /// would access the productlib database files.
        /// </summary>
        public void DisableMagiCADProjectFileAccessChecks()
        {
            // Writes the flag attribute with value 0 on the drawing itself, selected by an empty
            // handle.
            SetPartAttribute<int>("", "/dwg/flag/noPrjFileAccessCheck", 0);
        }
        //! Private helper for adding a device. According to MagiCAD support, the symbol model should be re-applied
        //! when switching to another system with different scaling (e.g. metric vs inch).
        private int AddDeviceToMagiCADProject(
            string qbase_file_path,
            Stream qbase_stream,
            string class_name,
            string user_code,
            string family_id,
            string product_id,
            Stream symbol_gm_model_stream, int symbol_length, string symbol_scaling_method
            )
        {
            int ret = -1;
            // The QBase data goes into variable 0 and the symbol into variable 1, so both can be
            // present in the same request.
            int var_no = 0; // varNo 0 is reserved for database file paths in MagiCAD
            if (qbase_stream != null)
            {
                ret = BinVariableSetData(var_no, qbase_stream);
                if (ret != 0)
                {
                    // A load failure throws before the XML is built, and a QBase variable already
                    // loaded is not freed on this path.
                    throw new ArgumentException("Can't set qbase_stream data to binary variable " + mc.GetLastCallString());
                }
            }
            int symbol_var_no = 1; // varNo 0 is reserved for database file paths in MagiCAD
            if (symbol_gm_model_stream != null)
            {
                ret = BinVariableSetData(symbol_var_no, symbol_gm_model_stream);
                if (ret != 0)
                {
                    // The QBase data already loaded into its variable is freed first.
                    string lastCall = mc.GetLastCallString();
                    if (qbase_stream != null) BinVariableFree(var_no);
                    throw new ArgumentException("Can't set symbol_gm_model_stream data to binary variable " + lastCall);
                }
            }
            StringBuilder b = new StringBuilder();
            XmlWriter w = System.Xml.XmlWriter.Create(b);
            {
                w.WriteStartElement("ManageProductData");
                w.WriteStartElement("Function");
                w.WriteElementString("Name", "Add");
                w.WriteEndElement(); //Function
                // The QPD element is written only when a file path or a stream is given; both may
                // appear together.
                if ((qbase_file_path != null && qbase_file_path.Length > 0) || qbase_stream != null)
                {
                    w.WriteStartElement("QPD");
                    {
                        if (!string.IsNullOrEmpty(qbase_file_path)) w.WriteElementString("Filename", qbase_file_path);
                        if (qbase_stream != null) w.WriteElementString("binvar", var_no.ToString());
                    }
                    w.WriteEndElement(); //QPD
                }
                w.WriteStartElement("QPDClass");
                w.WriteElementString("Name", class_name);
                w.WriteEndElement();
                w.WriteElementString("Usercode", user_code);
                w.WriteElementString("Productfamilykey", family_id);
                if (!string.IsNullOrEmpty(product_id)) w.WriteElementString("Productkey", product_id);

                if (symbol_gm_model_stream != null)
                {
                    w.WriteStartElement("symbol"); //Symbol
                    {
                        w.WriteStartElement("Source"); // Source
                        {
                            w.WriteStartElement("gm_model"); // gm_model
                            {
                                w.WriteElementString("binvar", symbol_var_no.ToString());
                            }
                            w.WriteEndElement(); // gm_model
                        }
                        w.WriteEndElement(); // Source
                        // Symbol length and scaling method are sent only when a symbol stream
                        // exists; an empty scaling method becomes "Nonuniform".
                        w.WriteElementString("Length", symbol_length.ToString());
                        w.WriteElementString("ScalingMethod", string.IsNullOrEmpty(symbol_scaling_method) ? "Nonuniform" : symbol_scaling_method);
                    }
                    w.WriteEndElement(); // Symbol
                }
            }
            w.WriteEndElement(); //ManageProductData
            w.Flush();
            w.Close();
            // The request result is kept until the binary variables are freed, so a free failure
            // is reported before a failed add.
            ret = mc.ManageProductData(b.ToString());
            if (symbol_gm_model_stream != null && BinVariableFree(symbol_var_no) != 0)
            {
                throw new Exception("Can't free symbol_gm_model_stream binary variable " + mc.GetLastCallString());
            }
            if (qbase_stream != null && BinVariableFree(var_no) != 0)
            {
                throw new Exception("Can't free qbase_stream binary variable " + mc.GetLastCallString());
            }
            // Only negative results are treated as failure; zero and positive values are returned
            // to the caller.
            if (ret < 0)
            {
                throw new Exception("Can not add device to MagiCAD project " + mc.GetLastCallString());
            }
            return ret;
        }
        /// <summary>
        /// Add device to MagiCAD product database of currently selected MagiCAD project
        /// </summary>
        /// <param name="qbase_file_path">Name of the QBase (.qpd) file</param>
        /// <param name="class_name">Name of the QBase class containing the device type e.g.
        ///	hZone, hValve, hInlet, hThermoValve, dSupply, dExtract, dOutdoor</param>
        /// <param name="user_code">“User code” is a way which user uses to categorize devices e.g. Glass fiber
        /// This column will be shown in Product manager User code column</param>
        /// <param name="family_id">Family ID is a unique name within the device type. It should
        /// be unique also against future device types as well as possible</param>
        /// <param name="product_id">Product ID is a unique name within the family.</param>
        /// <returns></returns>
        public int AddDeviceToMagiCADProject(string qbase_file_path, string class_name, string user_code, string family_id, string product_id)
        {
            return AddDeviceToMagiCADProject(
                      qbase_file_path,
                      null,
                      class_name,
                      user_code,
                      family_id,
                      product_id,
                      null, 0, null
                      );
        }

        /// <summary>
        /// Add device to MagiCAD product database of currently selected MagiCAD project
        /// </summary>
        /// <param name="qbase_stream">Stream containing the QBase data</param>
        /// <param name="class_name">Name of the QBase class containing the device type e.g.
        ///	hZone, hValve, hInlet, hThermoValve, dSupply, dExtract, dOutdoor</param>
        /// <param name="user_code">“User code” is a way which user uses to categorize devices e.g. Glass fiber
        /// This column will be shown in Product manager User code column</param>
        /// <param name="family_id">Family ID is a unique name within the device type. It should
        /// be unique also against future device types as well as possible</param>
        /// <param name="product_id">Product ID is a unique name within the family.</param>
        /// <returns></returns>
        public int AddDeviceToMagiCADProject(Stream qbase_stream, string class_name, string user_code, string family_id, string product_id)
        {
            return AddDeviceToMagiCADProject(
                      null,
                      qbase_stream,
                      class_name,
                      user_code,
                      family_id,
                      product_id,
                      null, 0, null
                      );
        }
        /// <summary>
        /// Add device to MagiCAD product database of currently selected MagiCAD project
        /// </summary>
        /// <param name="qbase_file_path">Name of the QBase (.qpd) file</param>
        /// <param name="class_name">Name of the QBase class containing the device type e.g.
        ///	hZone, hValve, hInlet, hThermoValve, dSupply, dExtract, dOutdoor</param>
        /// <param name="user_code">“User code” is a way which user uses to categorize devices e.g. Glass fiber
        /// This column will be shown in Product manager User code column</param>
        /// <param name="family_id">Family ID is a unique name within the device type. It should
        /// be unique also against future device types as well as possible</param>
        /// <param name="product_id">Product ID is a unique name within the family.</param>
        /// <param name="symbol_gm_model_stream">Stream containing the symbol data in gm_model format</param>
        /// <param name="symbol_length">Symbol length</param>
        /// <param name="symbol_scaling_method">Symbol scaling method. Use value "Nonuniform" unless you have a good reason not to scale univormly.</param>
        /// <returns>Result</returns>
        public int AddDeviceToMagiCADProject(string qbase_file_path, string class_name, string user_code, string family_id, string product_id, Stream symbol_gm_model_stream, int symbol_length, string symbol_scaling_method)
        {
            return AddDeviceToMagiCADProject(
                      qbase_file_path,
                      null,
                      class_name,
                      user_code,
                      family_id,
                      product_id,
                      symbol_gm_model_stream, symbol_length, symbol_scaling_method
                      );
        }

        /// <summary>
        /// Add device to MagiCAD product database of currently selected MagiCAD project
        /// </summary>
        /// <param name="qbase_stream">Stream containing the QBase data</param>
        /// <param name="class_name">Name of the QBase class containing the device type e.g.
        ///	hZone, hValve, hInlet, hThermoValve, dSupply, dExtract, dOutdoor</param>
        /// <param name="user_code">“User code” is a way which user uses to categorize devices e.g. Glass fiber
        /// This column will be shown in Product manager User code column</param>
        /// <param name="family_id">Family ID is a unique name within the device type. It should
        /// be unique also against future device types as well as possible</param>
        /// <param name="product_id">Product ID is a unique name within the family.</param>
        /// <param name="symbol_gm_model_stream">Stream containing the symbol data in gm_model format</param>
        /// <param name="symbol_length">Symbol length</param>
        /// <param name="symbol_scaling_method">Symbol scaling method. Use value "Nonuniform" unless you have a good reason not to scale univormly.</param>
        /// <returns>Result</returns>
        public int AddDeviceToMagiCADProject(Stream qbase_stream, string class_name, string user_code, string family_id, string product_id, Stream symbol_gm_model_stream, int symbol_length, string symbol_scaling_method)
        {
            return AddDeviceToMagiCADProject(
                      null,
                      qbase_stream,
                      class_name,
                      user_code,
                      family_id,
                      product_id,
                      symbol_gm_model_stream, symbol_length, symbol_scaling_method
                      );
        }
        private int AddDuctPipeSerieToMagiCADProject(string qbase_file_path, Stream qbase_stream, string class_name, string serie_id)
        {
            int ret = -1;
            int var_no = 0; // varNo 0 is reserved for database file paths in MagiCAD
            if (qbase_stream != null)
            {
                ret = BinVariableSetData(var_no, qbase_stream);
                if (ret != 0)
                {
                    throw new ArgumentException("Can't set qbase_stream data to binary variable " + mc.GetLastCallString());
                }
            }
            StringBuilder b = new StringBuilder();
            XmlWriter w = System.Xml.XmlWriter.Create(b);
            {
                w.WriteStartElement("ManageProductData");
                w.WriteStartElement("Function");
                w.WriteElementString("Name", "Add");
                w.WriteEndElement();
                if ((qbase_file_path != null && qbase_file_path.Length > 0) || qbase_stream != null)
                {
                    w.WriteStartElement("QPD");
                    if (!string.IsNullOrEmpty(qbase_file_path)) w.WriteElementString("Filename", qbase_file_path);
                    if (qbase_stream != null) w.WriteElementString("binvar", var_no.ToString());
                    w.WriteEndElement();
                }
                w.WriteStartElement("QPDClass");
                w.WriteElementString("Name", class_name);
                w.WriteEndElement();
                w.WriteStartElement("Serie");
                w.WriteElementString("ID", serie_id);
                w.WriteEndElement();
            }
            w.WriteEndElement();
            w.Flush();
            w.Close();
            ret = mc.ManageProductData(b.ToString());
            // Variable 0 is freed before the result is checked, so it is released even when the
            // add itself failed.
            if (qbase_stream != null && BinVariableFree(var_no) != 0)
            {
                throw new Exception("Can't free qbase_stream binary variable " + mc.GetLastCallString());
            }
            if (ret < 0)
            {
                // The message names a device although this path adds a duct or pipe series.
                throw new Exception("Can not add device to MagiCAD project " + mc.GetLastCallString());
            }
            return ret;
        }
        public int AddDuctPipeSerieToMagiCADProject(string qbase_file_path, string class_name, string serie_id)
        {
            return AddDuctPipeSerieToMagiCADProject(qbase_file_path, null, class_name, serie_id);
        }
        public int AddDuctPipeSerieToMagiCADProject(Stream qbase_stream, string class_name, string serie_id)
        {
            return AddDuctPipeSerieToMagiCADProject(null, qbase_stream, class_name, serie_id);
        }
        public List<MagiCADSystem> GetSystems(string SystemName)
        {
            // The count comes back as -1 only when the attribute read fails, which is taken to
            // mean the system group name is unknown; a valid group with no systems returns an
            // empty list.
            var len = GetPartAttribute<int>("", "Count(/Project/" + SystemName + "/System)", -1);
            if (len == -1) throw new ArgumentException("Wrong system name \"" + SystemName + "\"");
            var sys = new List<MagiCADSystem>();
            for (int i = 0; i < len; i++)
            {
                // Systems are read by index from 0 to count minus 1; each field is a separate
                // attribute call, so four calls per system.
                sys.Add(new MagiCADSystem(
                                   GetPartAttribute<string>("", "/Project/" + SystemName + "/System[" + i + "]/ID"),
                                   GetPartAttribute<string>("", "/Project/" + SystemName + "/System[" + i + "]/Name"),
                                   SystemName == "Heating" ? (MagiDefines.EWA_SystemType)50 : (MagiDefines.EWA_SystemType)GetPartAttribute<int>("", "/Project/" + SystemName + "/System[" + i + "]/Type/ID"),
                                   GetPartAttribute<string>("", "/Project/" + SystemName + "/System[" + i + "]/UserCode"))
                    );
            }
            return sys;
        }
        public List<MagiCADSystem> GetMagiCADSystems(string systemName, Func<MagiCADSystem, bool> predicate)
        {
            // The predicate runs on every system after the full list has been read, so a wrong
            // group name still throws before any filtering.
            return (from s in GetSystems(systemName) where predicate(s) select s).ToList();
        }
        public T GetFloorPosition<T>()
        {
            // Reads the floor position of the drawing; the result is the default of T when the
            // attribute cannot be read.
            return GetPartAttribute<T>("", "/dwg/floor/position/wcs",default(T));
        }
        private bool IsPartOfType(string PartHandle, int PartTypeID)
        {
            // A part whose type cannot be read gives 0, so it matches a type ID of 0.
            return GetPartAttribute<int>(PartHandle, "/Part/Type/ID") == PartTypeID;
        }
        private bool IsPartOfType(string PartHandle, string PartTypeDefine)
        {
            return GetPartAttribute<string>(PartHandle, "/Part/Type/Define") == PartTypeDefine;
        }
        private string GetTypeDefineByQPDClassName(string qpd_class_name)
        {
            // Only these seven QBase class names are mapped; any other name throws.
            switch (qpd_class_name)
            {
                case "hZoneValveType": return "EWAPART_ZONEVALVE";
                case "hStopValveType": return "EWAPART_STOPVALVE";
                case "dSupplyType": return "EWAPART_SUPPLY";
                case "dExtractType": return "EWAPART_EXTRACT";
                case "dOutdoorType": return "EWAPART_OUTDOOR";
                case "dExhaustType": return "EWAPART_EXHAUST";
                case "dSilencerType": return "EWAPART_SILENCER";
                default:
                    throw new ArgumentException("GetTypeDefineByQPDClassName: Unhandled qpd class " + qpd_class_name);
            }
        }

        /// <summary>
        /// Formats as three space-separated invariant-culture numbers, e.g. (1.5, 0, -2) becomes
        /// "1.5 0 -2"; any type other than Point3D or Vector3D gives an empty string.
        /// </summary>
        public string POrVTostring<T>(T pointOrVector) where T : IFormattable
        {
            var sb =new StringBuilder();
            if (pointOrVector is Point3D)
            {
                var point = (Point3D)((object)pointOrVector);
                sb.AppendFormat("{0} {1} {2}", point.X.ToString(CultureInfo.InvariantCulture), point.Y.ToString(CultureInfo.InvariantCulture), point.Z.ToString(CultureInfo.InvariantCulture));
            }
            else if (pointOrVector is Vector3D)
            {
                var vector = (Vector3D)((object)pointOrVector);
                sb.AppendFormat("{0} {1} {2}", vector.X.ToString(CultureInfo.InvariantCulture), vector.Y.ToString(CultureInfo.InvariantCulture), vector.Z.ToString(CultureInfo.InvariantCulture));
            }
            return sb.ToString();
        }



    }
}
