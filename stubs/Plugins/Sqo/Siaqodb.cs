// Replacement for the Siaqodb object database: it hands on to LiteDB and keeps its file at <path>/data.mdb.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using LiteDB;
using Sqo.Exceptions;
using Sqo.Transactions;

namespace Sqo {
    /// <summary>
    /// Each type is a collection named after it. An object's int OID property is its id: 0 or -1
    /// means not stored yet, and StoreObject gives it the next id of its collection. Public fields
    /// and properties are stored; a value of a derived type keeps its type.
    /// </summary>
    public class Siaqodb {
        internal static readonly BsonMapper Mapper = CreateMapper();
        static readonly Dictionary<string, Siaqodb> open = new Dictionary<string, Siaqodb>();

        readonly string file;
        readonly LiteDatabase db;
        readonly Dictionary<string, int> lastIds = new Dictionary<string, int>();
        readonly HashSet<Type> indexed = new HashSet<Type>();
        bool inTransaction;

        /// <summary>
        /// LiteDB sets no size limit, so maxBytes is not enforced. A database still open on the same
        /// file (a scene started again in the same process) is closed first.
        /// </summary>
        public Siaqodb(string path, long maxBytes) {
            Directory.CreateDirectory(path);
            file = Path.GetFullPath(Path.Combine(path, "data.mdb"));
            lock (open) {
                Siaqodb old;
                if (open.TryGetValue(file, out old))
                    old.Close();
                db = new LiteDatabase(new ConnectionString { Filename = file, Connection = ConnectionType.Direct }, Mapper);
                open[file] = this;
            }
        }

        public void StoreObject(object obj) {
            Run(() => {
                var type = obj.GetType();
                var collection = Collection(type);
                int oid = GetOID(obj);
                if (oid == 0 || oid == -1) {
                    oid = NextId(collection);
                    OidProperty(type).SetValue(obj, oid);
                }
                collection.Upsert(Mapper.ToDocument(type, obj));
            });
        }

        public void StoreObject(object obj, ITransaction transaction) {
            StoreObject(obj);
        }

        public int GetOID(object obj) {
            return (int) OidProperty(obj.GetType()).GetValue(obj);
        }

        public ISqoQuery<T> Query<T>() {
            return new SqoQuery<T>(this);
        }

        /// <summary>
        /// The stored objects of type T (in the order first stored) whose members equal the values.
        /// </summary>
        internal List<T> Load<T>(List<KeyValuePair<string, BsonValue>> equalities) {
            return Run(() => {
                if (!db.CollectionExists(CollectionName(typeof(T))))
                    return new List<T>();
                var collection = Collection(typeof(T));
                var documents = equalities.Count == 0
                    ? collection.FindAll()
                    : collection.Find(BsonExpression.Create(
                        string.Join(" AND ", equalities.Select((e, i) => "$." + e.Key + " = @" + i)),
                        equalities.Select(e => e.Value).ToArray())).OrderBy(d => d["_id"].AsInt32);
                return documents.Select(d => (T) Mapper.ToObject(typeof(T), d)).ToList();
            });
        }

        public void Delete(object obj) {
            int oid = GetOID(obj);
            if (oid == 0 || oid == -1)
                throw new SiaqodbException("Object of type " + obj.GetType().Name + " is not stored");
            Run(() => Collection(obj.GetType()).Delete(oid));
        }

        public void Delete(object obj, ITransaction transaction) {
            Delete(obj);
        }

        /// <summary>
        /// Inside a transaction the objects are deleted instead (LiteDB drops no collection there).
        /// </summary>
        public void DropType<T>() {
            if (inTransaction) {
                Run(() => Collection(typeof(T)).DeleteAll());
                return;
            }
            indexed.Remove(typeof(T));
            Run(() => db.DropCollection(CollectionName(typeof(T))));
        }

        /// <summary>
        /// Writes are durable when stored or committed; Flush also moves them into the data file
        /// when no transaction is open.
        /// </summary>
        public void Flush() {
            if (!inTransaction)
                Run(() => db.Checkpoint());
        }

        /// <summary>
        /// Every write of this thread until Commit or Rollback joins the transaction, with or
        /// without the transaction argument; reads see the uncommitted writes.
        /// </summary>
        public ITransaction BeginTransaction() {
            Run(() => db.BeginTrans());
            inTransaction = true;
            return new Transaction(commit => {
                inTransaction = false;
                Run(() => commit ? db.Commit() : db.Rollback());
            });
        }

        public void Close() {
            lock (open) {
                db.Dispose();
                Siaqodb current;
                if (open.TryGetValue(file, out current) && current == this)
                    open.Remove(file);
            }
        }

        /// <summary>
        /// The type's collection; on first use its [Index] members get a LiteDB index.
        /// </summary>
        ILiteCollection<BsonDocument> Collection(Type type) {
            var collection = db.GetCollection(CollectionName(type));
            if (indexed.Add(type)) {
                foreach (var member in type.GetMembers(BindingFlags.Public | BindingFlags.Instance)) {
                    if (member.Name != "OID" && member.IsDefined(typeof(Sqo.Attributes.IndexAttribute), true)
                        && (member is FieldInfo || member is PropertyInfo))
                        collection.EnsureIndex(member.Name);
                }
            }
            return collection;
        }

        /// <summary>
        /// Ids keep rising within a session, also after DropType, so an object stored before the
        /// drop never takes the id of a newer one.
        /// </summary>
        int NextId(ILiteCollection<BsonDocument> collection) {
            int last;
            lastIds.TryGetValue(collection.Name, out last);
            var top = collection.FindOne(LiteDB.Query.All(LiteDB.Query.Descending));
            if (top != null)
                last = Math.Max(last, top["_id"].AsInt32);
            lastIds[collection.Name] = last + 1;
            return last + 1;
        }

        static string CollectionName(Type type) {
            return Regex.Replace(type.Name, "[^A-Za-z0-9_]", "_");
        }

        static PropertyInfo OidProperty(Type type) {
            var property = type.GetProperty("OID", BindingFlags.Public | BindingFlags.Instance);
            if (property == null || property.PropertyType != typeof(int))
                throw new SiaqodbException("Type " + type.Name + " has no int OID property");
            return property;
        }

        static void Run(Action action) {
            Run(() => {
                action();
                return true;
            });
        }

        static TResult Run<TResult>(Func<TResult> action) {
            try {
                return action();
            } catch (LiteException e) {
                throw new SiaqodbException(e.Message, e);
            }
        }

        /// <summary>
        /// Stores values as they are: public fields too, nulls and empty strings kept, enums as
        /// numbers, DateTime with its ticks and kind; OID is the document id.
        /// </summary>
        static BsonMapper CreateMapper() {
            var m = new BsonMapper {
                IncludeFields = true,
                SerializeNullValues = true,
                EmptyStringToNull = false,
                TrimWhitespace = false,
                EnumAsInteger = true
            };
            m.ResolveMember = (type, member, memberMapper) => {
                if (member.Name == "OID")
                    memberMapper.FieldName = "_id";
                else if (memberMapper.FieldName == "_id")
                    memberMapper.FieldName = member.Name;
            };
            m.RegisterType<DateTime>(d => new BsonValue(d.ToBinary()), v => DateTime.FromBinary(v.AsInt64));
            return m;
        }
    }
}
