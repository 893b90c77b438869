// Stand-in for AutoCAD's Autodesk.AutoCAD.DatabaseServices (acdbmgd.dll): an in-memory drawing
// whose objects have unique hex handles, XData and erase, changed through transactions that
// commit or abort. Not Autodesk's code; written from the plug-in's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode { ForRead = 0, ForWrite = 1, ForNotify = 2 }

    public enum DxfCode
    {
        ExtendedDataAsciiString = 1000,
        ExtendedDataRegAppName = 1001,
        ExtendedDataControlString = 1002
    }

    public struct Handle
    {
        public Handle(long value) { Value = value; }

        public long Value { get; }

        public override string ToString() { return Value.ToString("X"); }
    }

    public struct ObjectId
    {
        internal ObjectId(Database database, Handle handle) { Database = database; Handle = handle; }

        public Database Database { get; }
        public Handle Handle { get; }
    }

    public struct TypedValue
    {
        public TypedValue(int typeCode, object value) { TypeCode = (short)typeCode; Value = value; }

        public short TypeCode { get; }
        public object Value { get; }
    }

    public class ResultBuffer : IEnumerable<TypedValue>
    {
        readonly List<TypedValue> mValues = new List<TypedValue>();

        public ResultBuffer(params TypedValue[] values) { mValues.AddRange(values); }

        public void Add(TypedValue value) { mValues.Add(value); }

        public TypedValue[] AsArray() { return mValues.ToArray(); }

        public IEnumerator<TypedValue> GetEnumerator() { return mValues.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class DBObject
    {
        /// <summary>XData kept per registered application, each list starting with its 1001 entry.</summary>
        Dictionary<string, TypedValue[]> mXData = new Dictionary<string, TypedValue[]>(StringComparer.OrdinalIgnoreCase);

        public ObjectId ObjectId { get; internal set; }
        public Handle Handle { get { return ObjectId.Handle; } }
        public bool IsErased { get; private set; }

        public void Erase() { IsErased = true; }

        /// <summary>
        /// This is empty because no open mode is checked here; in AutoCAD it turns an object opened
        /// for read into one opened for write.
        /// </summary>
        public void UpgradeOpen() { }

        /// <summary>
        /// Setting replaces only the data of the applications the buffer names. Each application
        /// must be registered in the drawing, and a string holds at most 255 characters.
        /// </summary>
        public ResultBuffer XData
        {
            set
            {
                var xdata = new Dictionary<string, TypedValue[]>(mXData, StringComparer.OrdinalIgnoreCase);
                List<TypedValue> group = null;
                foreach (TypedValue item in value ?? new ResultBuffer())
                {
                    if (item.TypeCode == (short)DxfCode.ExtendedDataRegAppName)
                    {
                        if (ObjectId.Database == null || !ObjectId.Database.IsRegisteredApplication((string)item.Value))
                            throw new InvalidOperationException("eRegappIdNotFound: " + item.Value);
                        group = new List<TypedValue>();
                    }
                    else if (group == null)
                        throw new InvalidOperationException("eBadDxfSequence: XData must start with an application name");
                    else if (item.Value is string && ((string)item.Value).Length > 255)
                        throw new InvalidOperationException("eXdataSizeExceeded: a string holds at most 255 characters");
                    group.Add(item);
                    xdata[(string)group[0].Value] = group.ToArray();
                }
                mXData = xdata;
            }
        }

        public ResultBuffer GetXDataForApplication(string appName)
        {
            TypedValue[] values;
            return mXData.TryGetValue(appName, out values) ? new ResultBuffer(values) : null;
        }

        /// <summary>The copy a transaction keeps to restore on abort.</summary>
        internal virtual DBObject Copy() { return (DBObject)MemberwiseClone(); }
    }

    public class Entity : DBObject
    {
        /// <summary>
        /// This base does nothing; in AutoCAD every entity, not only Line, is moved by the matrix.
        /// </summary>
        public virtual void TransformBy(Matrix3d transform) { }
    }

    public class Line : Entity
    {
        public Line(Point3d startPoint, Point3d endPoint) { StartPoint = startPoint; EndPoint = endPoint; }

        public Point3d StartPoint { get; set; }
        public Point3d EndPoint { get; set; }

        public override void TransformBy(Matrix3d transform)
        {
            StartPoint = StartPoint.TransformBy(transform);
            EndPoint = EndPoint.TransformBy(transform);
        }
    }

    public class BlockTable : DBObject
    {
        /// <summary>
        /// Only model space is found here; AutoCAD's block table also finds paper space and every
        /// other block by name.
        /// </summary>
        public ObjectId this[string key]
        {
            get
            {
                if (string.Equals(key, BlockTableRecord.ModelSpace, StringComparison.OrdinalIgnoreCase)) return ObjectId.Database.ModelSpaceId;
                throw new InvalidOperationException("eKeyNotFound: " + key);
            }
        }
    }

    public class BlockTableRecord : DBObject
    {
        public const string ModelSpace = "*Model_Space";

        public ObjectId AppendEntity(Entity entity) { return ObjectId.Database.Add(entity); }
    }

    public class RegAppTableRecord : DBObject
    {
        public string Name { get; set; }
    }

    public class RegAppTable : DBObject
    {
        public bool Has(string name) { return ObjectId.Database.IsRegisteredApplication(name); }

        public ObjectId Add(RegAppTableRecord record)
        {
            if (Has(record.Name)) throw new InvalidOperationException("eDuplicateRecordName: " + record.Name);
            return ObjectId.Database.Add(record);
        }
    }

    public class Database
    {
        readonly Dictionary<long, DBObject> mObjects = new Dictionary<long, DBObject>();
        long mNextHandle = 1;

        public Database()
        {
            BlockTableId = Add(new BlockTable());
            ModelSpaceId = Add(new BlockTableRecord());
            RegAppTableId = Add(new RegAppTable());
            TransactionManager = new TransactionManager(this);
        }

        public ObjectId BlockTableId { get; }
        public ObjectId RegAppTableId { get; }
        internal ObjectId ModelSpaceId { get; }
        public TransactionManager TransactionManager { get; }

        public ObjectId GetObjectId(bool createIfNotFound, Handle objHandle, int identifier)
        {
            if (!mObjects.ContainsKey(objHandle.Value)) throw new InvalidOperationException("eUnknownHandle: " + objHandle);
            return new ObjectId(this, objHandle);
        }

        internal ObjectId Add(DBObject obj)
        {
            obj.ObjectId = new ObjectId(this, new Handle(mNextHandle++));
            mObjects[obj.Handle.Value] = obj;
            return obj.ObjectId;
        }

        internal DBObject Find(ObjectId id)
        {
            DBObject obj;
            return mObjects.TryGetValue(id.Handle.Value, out obj) ? obj : null;
        }

        internal void Restore(long handle, DBObject copy)
        {
            if (copy == null) mObjects.Remove(handle);
            else mObjects[handle] = copy;
        }

        internal bool IsRegisteredApplication(string name)
        {
            return mObjects.Values.OfType<RegAppTableRecord>().Any(r => !r.IsErased && string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));
        }
    }

    public class TransactionManager
    {
        readonly Database mDatabase;

        internal TransactionManager(Database database) { mDatabase = database; }

        public Transaction StartTransaction() { return new Transaction(mDatabase); }
    }

    /// <summary>
    /// Keeps a copy of every object it opens (null for those it adds), and puts them back unless
    /// Commit is called before Dispose.
    /// </summary>
    public class Transaction : IDisposable
    {
        readonly Database mDatabase;
        readonly Dictionary<long, DBObject> mCopies = new Dictionary<long, DBObject>();
        bool mDone;

        internal Transaction(Database database) { mDatabase = database; }

        /// <summary>
        /// The mode is ignored, so an object opened ForRead can still be changed here; AutoCAD
        /// throws eNotOpenForWrite for that.
        /// </summary>
        public DBObject GetObject(ObjectId id, OpenMode mode)
        {
            DBObject obj = mDatabase.Find(id);
            if (obj == null) throw new InvalidOperationException("eNullObjectId");
            if (obj.IsErased) throw new InvalidOperationException("eWasErased: " + id.Handle);
            if (!mCopies.ContainsKey(id.Handle.Value)) mCopies[id.Handle.Value] = obj.Copy();
            return obj;
        }

        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            if (!mCopies.ContainsKey(obj.Handle.Value)) mCopies[obj.Handle.Value] = null;
        }

        public void Commit() { mDone = true; }

        public void Abort()
        {
            if (mDone) return;
            foreach (var copy in mCopies) mDatabase.Restore(copy.Key, copy.Value);
            mDone = true;
        }

        public void Dispose() { Abort(); }
    }
}
