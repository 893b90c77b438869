// Stand-in for MagiCAD's MagiCOM automation object, through which the plug-in drives MagiCAD
// inside AutoCAD. The open MagiCAD project is a plain text file, one "path=value" a line (points
// as "x,y,z"), named by the MAGICAD_PROJECT environment variable; without it no project is open.
// Parts are entities of the AutoCAD stand-in's drawing. Not MagiCAD's code; written from the
// calls in MagiComUtils. Every call returns 0 for success.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

public class MagiDefines
{
    public enum EWA_SystemType
    {
    }
}

public class MagiCOM
{
    public const string ProjectFileVariable = "MAGICAD_PROJECT";
    const int Failed = 1;

    /// <summary>Attributes set per part handle; the key "" holds the drawing's and project's own.</summary>
    readonly Dictionary<string, Dictionary<string, string>> mAttributes = new Dictionary<string, Dictionary<string, string>>();
    readonly Dictionary<int, byte[]> mBinVariables = new Dictionary<int, byte[]>();
    string mLastCall = "";

    public bool LogErrors { get; set; } = true;

    public bool IsLoaded() { return true; }

    public int GetVersion() { return 1; }

    public string GetLastCallString() { return mLastCall; }

    /// <summary>
    /// "Count(path)" counts the indexed entries path[0], path[1], ... of the project; it fails when
    /// the project has nothing under the path's parent. A part's position, direction and normal
    /// are read from its entity in the drawing, so they follow it when it is moved.
    /// </summary>
    public int GetPartAtt(string handle, string name, out string value)
    {
        value = null;
        string key = PartKey(handle);
        Dictionary<string, string> attributes;
        if (key == null) return Fail("GetPartAtt: no part " + handle);
        if (key.Length == 0)
        {
            Dictionary<string, string> project = ReadProject();
            if (project == null) return Fail("GetPartAtt: no MagiCAD project is open");
            Match count = Regex.Match(name, @"^Count\((.+)\)$", RegexOptions.IgnoreCase);
            if (count.Success)
            {
                string path = count.Groups[1].Value;
                string parent = path.Substring(0, path.LastIndexOf('/') + 1);
                if (parent.Length <= 1 || !project.Keys.Any(k => k.StartsWith(parent, StringComparison.OrdinalIgnoreCase)))
                    return Fail("GetPartAtt: no " + path + " in the project");
                var indexed = new Regex("^" + Regex.Escape(path) + @"\[(\d+)\]", RegexOptions.IgnoreCase);
                value = project.Keys.Select(k => indexed.Match(k)).Where(m => m.Success).Select(m => m.Groups[1].Value).Distinct().Count().ToString(CultureInfo.InvariantCulture);
                return Done("GetPartAtt " + name);
            }
            if (mAttributes.TryGetValue(key, out attributes) && attributes.TryGetValue(name, out value)) return Done("GetPartAtt " + name);
            if (project.TryGetValue(name, out value)) return Done("GetPartAtt " + name);
            return Fail("GetPartAtt: no " + name + " in the project");
        }
        MagiCADPart part = FindPart(handle);
        if (part == null) return Fail("GetPartAtt: no part " + handle);
        switch (name.ToLowerInvariant())
        {
            case "/part/position/wcs": value = FormatPoint(part.Position.X, part.Position.Y, part.Position.Z); break;
            case "/part/direction/wcs": value = FormatPoint(part.Direction.X, part.Direction.Y, part.Direction.Z); break;
            case "/part/normal/wcs": value = FormatPoint(part.Normal.X, part.Normal.Y, part.Normal.Z); break;
            default:
                if (!mAttributes.TryGetValue(key, out attributes) || !attributes.TryGetValue(name, out value))
                    return Fail("GetPartAtt: part " + handle + " has no " + name);
                break;
        }
        return Done("GetPartAtt " + name);
    }

    public int SetPartAtt(string handle, string name, string value)
    {
        string key = PartKey(handle);
        if (key == null || (key.Length > 0 && FindPart(handle) == null)) return Fail("SetPartAtt: no part " + handle);
        if (!mAttributes.ContainsKey(key)) mAttributes[key] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        mAttributes[key][name] = value;
        return Done("SetPartAtt " + name);
    }

    public int SetPartAttPoint(string handle, string name, double x, double y, double z)
    {
        return SetPartAtt(handle, name, FormatPoint(x, y, z));
    }

    /// <summary>
    /// Makes the requested part an entity of the drawing at the request's position, direction and
    /// normal, and gives back its handle. Parts need an open project.
    /// </summary>
    public int CreatePart(string request, out string handle)
    {
        handle = "";
        if (ReadProject() == null) return Fail("CreatePart: no MagiCAD project is open");
        var xml = new XmlDocument();
        xml.LoadXml(request);
        var part = new MagiCADPart
        {
            Position = ParsePoint(xml.SelectSingleNode("/CreatePart/Part/Position/WCS")),
            Direction = ParsePoint(xml.SelectSingleNode("/CreatePart/Part/Direction/WCS")) - Point3d.Origin,
            Normal = ParsePoint(xml.SelectSingleNode("/CreatePart/Part/Normal/WCS")) - Point3d.Origin
        };
        Document doc = Application.DocumentManager.MdiActiveDocument;
        using (Transaction trans = doc.TransactionManager.StartTransaction())
        {
            BlockTable blockTable = (BlockTable)trans.GetObject(doc.Database.BlockTableId, OpenMode.ForRead);
            BlockTableRecord modelSpace = (BlockTableRecord)trans.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
            modelSpace.AppendEntity(part);
            trans.AddNewlyCreatedDBObject(part, true);
            trans.Commit();
        }
        handle = part.Handle.ToString();
        return Done("CreatePart " + handle);
    }

    /// <summary>Erases the parts that the request's PartList names, separated by spaces.</summary>
    public int ErasePart(string request)
    {
        var xml = new XmlDocument();
        xml.LoadXml(request);
        XmlNode list = xml.SelectSingleNode("/Erasepart/PartList");
        int result = 0;
        Document doc = Application.DocumentManager.MdiActiveDocument;
        using (Transaction trans = doc.TransactionManager.StartTransaction())
        {
            foreach (string handle in (list == null ? "" : list.InnerText).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                MagiCADPart part = FindPart(handle);
                if (part == null)
                {
                    result = Fail("ErasePart: no part " + handle);
                    continue;
                }
                ((Entity)trans.GetObject(part.ObjectId, OpenMode.ForWrite)).Erase();
                mAttributes.Remove(PartKey(handle));
            }
            trans.Commit();
        }
        return result == 0 ? Done("ErasePart") : result;
    }

    public int SetBinVariableSize(int ivar, int size)
    {
        mBinVariables[ivar] = new byte[size];
        return Done("SetBinVariableSize " + ivar);
    }

    /// <summary>Writes hexData, two hex digits a byte, into the variable from byte address on.</summary>
    public int SetBinVariableData(int ivar, int address, string hexData)
    {
        byte[] data;
        if (!mBinVariables.TryGetValue(ivar, out data)) return Fail("SetBinVariableData: variable " + ivar + " has no size");
        if (hexData.Length % 2 != 0 || address < 0 || address + hexData.Length / 2 > data.Length) return Fail("SetBinVariableData: data out of range");
        for (int i = 0; i < hexData.Length / 2; i++)
            data[address + i] = byte.Parse(hexData.Substring(2 * i, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        return Done("SetBinVariableData " + ivar);
    }

    public int FreeBinVariable(int ivar)
    {
        return mBinVariables.Remove(ivar) ? Done("FreeBinVariable " + ivar) : Fail("FreeBinVariable: no variable " + ivar);
    }

    /// <summary>Takes a product database request; it needs an open project and well-formed XML.</summary>
    public int ManageProductData(string request)
    {
        if (ReadProject() == null) return -Fail("ManageProductData: no MagiCAD project is open");
        new XmlDocument().LoadXml(request);
        return Done("ManageProductData");
    }

    int Done(string call)
    {
        mLastCall = call + ": OK";
        return 0;
    }

    int Fail(string message)
    {
        mLastCall = message;
        if (LogErrors) Console.Error.WriteLine("MagiCOM: " + message);
        return Failed;
    }

    /// <summary>"" for the drawing, the handle's number in hex for a part, null when it is none.</summary>
    static string PartKey(string handle)
    {
        long value;
        if (string.IsNullOrEmpty(handle)) return "";
        return long.TryParse(handle, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value) ? value.ToString("X") : null;
    }

    static MagiCADPart FindPart(string handle)
    {
        string key = PartKey(handle);
        if (string.IsNullOrEmpty(key)) return null;
        Database db = Application.DocumentManager.MdiActiveDocument.Database;
        DBObject obj = db.Find(new ObjectId(db, new Handle(long.Parse(key, NumberStyles.HexNumber))));
        return obj != null && !obj.IsErased ? obj as MagiCADPart : null;
    }

    static Dictionary<string, string> ReadProject()
    {
        string path = Environment.GetEnvironmentVariable(ProjectFileVariable);
        if (string.IsNullOrEmpty(path) || !File.Exists(path)) return null;
        var project = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (string line in File.ReadAllLines(path))
        {
            int equals = line.IndexOf('=');
            if (equals > 0 && !line.TrimStart().StartsWith("#")) project[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
        }
        return project;
    }

    static string FormatPoint(double x, double y, double z)
    {
        return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", x, y, z);
    }

    static Point3d ParsePoint(XmlNode node)
    {
        if (node == null) return Point3d.Origin;
        double[] values = node.InnerText.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                                        .Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
        return new Point3d(values[0], values[1], values[2]);
    }
}

/// <summary>A MagiCAD part as an entity of the drawing; moving the entity moves the part.</summary>
class MagiCADPart : Entity
{
    public Point3d Position { get; set; }
    public Vector3d Direction { get; set; }
    public Vector3d Normal { get; set; }

    public override void TransformBy(Matrix3d transform)
    {
        Position = Position.TransformBy(transform);
        Direction = Direction.TransformBy(transform);
        Normal = Normal.TransformBy(transform);
    }
}
