// Stand-in for AutoCAD's Autodesk.AutoCAD.EditorInput (accoremgd.dll): the editor's prompts,
// answered from standard input one line each. A point is "x,y,z" (UCS, which is the world here),
// a distance a number or a point, a selection the handles separated by spaces. An empty line or
// the end of input cancels a point or distance prompt; at a selection prompt an empty line
// selects nothing and the end of input cancels. Not Autodesk's code; written from the calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    public enum PromptStatus { None, OK, Keyword, Cancel, Error }

    /// <summary>The stand-in's prompts offer no keywords, so adding one changes nothing.</summary>
    public class KeywordCollection
    {
        public void Add(string globalName, string localName, string displayName, bool visible, bool enabled) { }
    }

    public class PromptOptions
    {
        public PromptOptions(string message) { Message = message; }

        public string Message { get; set; }
        public KeywordCollection Keywords { get; } = new KeywordCollection();
    }

    public class PromptPointOptions : PromptOptions
    {
        public PromptPointOptions(string message) : base(message) { }

        public Point3d BasePoint { get; set; }
        public bool UseBasePoint { get; set; }
    }

    public class PromptDistanceOptions : PromptOptions
    {
        public PromptDistanceOptions(string message) : base(message) { }

        public Point3d BasePoint { get; set; }
        public bool UseBasePoint { get; set; }
    }

    public class PromptSelectionOptions
    {
        public string MessageForAdding { get; set; }
        public bool SingleOnly { get; set; }
        public bool SinglePickInSpace { get; set; }
    }

    public class PromptResult
    {
        internal PromptResult(PromptStatus status) { Status = status; }

        public PromptStatus Status { get; }
    }

    public class PromptPointResult : PromptResult
    {
        internal PromptPointResult(PromptStatus status, Point3d value) : base(status) { Value = value; }

        public Point3d Value { get; }
    }

    public class PromptDoubleResult : PromptResult
    {
        internal PromptDoubleResult(PromptStatus status, double value) : base(status) { Value = value; }

        public double Value { get; }
    }

    public class PromptSelectionResult : PromptResult
    {
        internal PromptSelectionResult(PromptStatus status, SelectionSet value) : base(status) { Value = value; }

        public SelectionSet Value { get; }
    }

    public class PromptDoubleResultEventArgs : EventArgs
    {
    }

    public class SelectedObject
    {
        internal SelectedObject(ObjectId id) { ObjectId = id; }

        public ObjectId ObjectId { get; }
    }

    public class SelectionSet : IEnumerable
    {
        readonly List<SelectedObject> mObjects;

        internal SelectionSet(List<SelectedObject> objects) { mObjects = objects; }

        public IEnumerator GetEnumerator() { return mObjects.GetEnumerator(); }
    }

    public class InputPointContext
    {
        internal InputPointContext(Point3d rawPoint) { RawPoint = rawPoint; }

        public Point3d RawPoint { get; }
    }

    public class PointMonitorEventArgs : EventArgs
    {
        internal PointMonitorEventArgs(InputPointContext context) { Context = context; }

        public InputPointContext Context { get; }
    }

    public delegate void PointMonitorEventHandler(object sender, PointMonitorEventArgs e);

    public class Editor
    {
        readonly Database mDatabase;

        internal Editor(Database database) { mDatabase = database; }

        /// <summary>Raised with each point the user gives, as AutoCAD raises it while the cursor moves.</summary>
        public event PointMonitorEventHandler PointMonitor;

        public Matrix3d CurrentUserCoordinateSystem { get; set; } = Matrix3d.Identity;

        public PromptPointResult GetPoint(PromptPointOptions options)
        {
            string answer = Ask(options.Message);
            Point3d point;
            if (string.IsNullOrEmpty(answer)) return new PromptPointResult(PromptStatus.Cancel, new Point3d());
            if (!TryParsePoint(answer, out point)) return new PromptPointResult(PromptStatus.Error, new Point3d());
            return new PromptPointResult(PromptStatus.OK, point);
        }

        /// <summary>
        /// A typed number is the distance; a point is measured from the base point, or, without
        /// one, a second point is asked for and the distance between the two is taken.
        /// </summary>
        public PromptDoubleResult GetDistance(PromptDistanceOptions options)
        {
            string answer = Ask(options.Message);
            double distance;
            Point3d point, second;
            if (string.IsNullOrEmpty(answer)) return new PromptDoubleResult(PromptStatus.Cancel, 0);
            if (double.TryParse(answer, NumberStyles.Float, CultureInfo.InvariantCulture, out distance))
                return new PromptDoubleResult(PromptStatus.OK, distance);
            if (!TryParsePoint(answer, out point)) return new PromptDoubleResult(PromptStatus.Error, 0);
            if (options.UseBasePoint) return new PromptDoubleResult(PromptStatus.OK, options.BasePoint.DistanceTo(point));
            answer = Ask("Specify second point:");
            if (string.IsNullOrEmpty(answer)) return new PromptDoubleResult(PromptStatus.Cancel, 0);
            if (!TryParsePoint(answer, out second)) return new PromptDoubleResult(PromptStatus.Error, 0);
            return new PromptDoubleResult(PromptStatus.OK, point.DistanceTo(second));
        }

        public PromptSelectionResult GetSelection(PromptSelectionOptions options)
        {
            string answer = Ask(options.MessageForAdding);
            if (answer == null) return new PromptSelectionResult(PromptStatus.Cancel, null);
            var selected = new List<SelectedObject>();
            foreach (string handle in answer.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                long value;
                if (!long.TryParse(handle, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value)) continue;
                DBObject obj = mDatabase.Find(new ObjectId(mDatabase, new Handle(value)));
                if (obj is Entity && !obj.IsErased) selected.Add(new SelectedObject(obj.ObjectId));
                if (options.SingleOnly && selected.Count > 0) break;
            }
            if (selected.Count == 0) return new PromptSelectionResult(PromptStatus.Error, null);
            return new PromptSelectionResult(PromptStatus.OK, new SelectionSet(selected));
        }

        string Ask(string message)
        {
            Console.WriteLine((message ?? "").Trim());
            string answer = Console.In.ReadLine();
            return answer == null ? null : answer.Trim();
        }

        bool TryParsePoint(string text, out Point3d point)
        {
            point = new Point3d();
            string[] parts = text.Split(',');
            double[] values = new double[3];
            if (parts.Length < 2 || parts.Length > 3) return false;
            for (int i = 0; i < parts.Length; i++)
                if (!double.TryParse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out values[i])) return false;
            point = new Point3d(values[0], values[1], values[2]);
            if (PointMonitor != null) PointMonitor(this, new PointMonitorEventArgs(new InputPointContext(point)));
            return true;
        }
    }
}
