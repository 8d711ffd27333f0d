// Stand-in for the Siaqodb object database: the query object; each enumeration reads the objects anew.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using LiteDB;

namespace Sqo {
    /// <summary>
    /// Reads the type's objects from the database, or filters another query. Equalities between a
    /// stored member and a value are also handed to LiteDB (through the indexes of [Index] members),
    /// so fewer objects are read; the whole condition is then checked on each object.
    /// </summary>
    internal class SqoQuery<T> : ISqoQuery<T> {
        readonly Siaqodb db;
        readonly IEnumerable<T> source;
        readonly List<KeyValuePair<string, BsonValue>> equalities;
        readonly Func<T, bool> predicate;

        public SqoQuery(Siaqodb db) : this(db, null, new List<KeyValuePair<string, BsonValue>>(), null) {
        }

        public SqoQuery(IEnumerable<T> source) : this(null, source, new List<KeyValuePair<string, BsonValue>>(), null) {
        }

        SqoQuery(Siaqodb db, IEnumerable<T> source, List<KeyValuePair<string, BsonValue>> equalities, Func<T, bool> predicate) {
            this.db = db;
            this.source = source;
            this.equalities = equalities;
            this.predicate = predicate;
        }

        public SqoQuery<T> Where(Expression<Func<T, bool>> expression) {
            var more = new List<KeyValuePair<string, BsonValue>>(equalities);
            if (db != null)
                Collect(expression.Body, expression.Parameters[0], more);
            var test = expression.Compile();
            var before = predicate;
            return new SqoQuery<T>(db, source, more, before == null ? test : o => before(o) && test(o));
        }

        public IEnumerator<T> GetEnumerator() {
            var items = db != null ? db.Load<T>(equalities) : source;
            return (predicate == null ? items : items.Where(predicate)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }

        static void Collect(Expression body, ParameterExpression parameter, List<KeyValuePair<string, BsonValue>> into) {
            var binary = body as BinaryExpression;
            if (binary == null)
                return;
            if (binary.NodeType == ExpressionType.AndAlso) {
                Collect(binary.Left, parameter, into);
                Collect(binary.Right, parameter, into);
                return;
            }
            if (binary.NodeType != ExpressionType.Equal)
                return;
            var member = StoredMember(binary.Left, parameter);
            var other = binary.Right;
            if (member == null) {
                member = StoredMember(binary.Right, parameter);
                other = binary.Left;
            }
            object value;
            if (member == null || !TryEvaluate(other, out value) || value == null)
                return;
            var bson = Siaqodb.Mapper.Serialize(value.GetType(), value);
            if (bson.IsArray || bson.IsDocument)
                return;
            into.Add(new KeyValuePair<string, BsonValue>(member.Name == "OID" ? "_id" : member.Name, bson));
        }

        static System.Reflection.MemberInfo StoredMember(Expression e, ParameterExpression parameter) {
            var unary = e as UnaryExpression;
            if (unary != null && unary.NodeType == ExpressionType.Convert && unary.Operand.Type.IsEnum)
                e = unary.Operand;
            var member = e as MemberExpression;
            if (member == null || member.Expression != parameter)
                return null;
            var field = member.Member as System.Reflection.FieldInfo;
            var property = member.Member as System.Reflection.PropertyInfo;
            if (field != null && field.IsPublic && !field.IsStatic)
                return field;
            if (property != null && property.GetMethod != null && property.GetMethod.IsPublic && !property.GetMethod.IsStatic)
                return property;
            return null;
        }

        /// <summary>
        /// Values from constants, captured variables and static members; anything else is not
        /// handed on (it stays in the checked condition).
        /// </summary>
        static bool TryEvaluate(Expression e, out object value) {
            value = null;
            switch (e.NodeType) {
                case ExpressionType.Constant:
                    value = ((ConstantExpression) e).Value;
                    return true;
                case ExpressionType.MemberAccess:
                    var member = (MemberExpression) e;
                    object target = null;
                    if (member.Expression != null && !TryEvaluate(member.Expression, out target))
                        return false;
                    if (member.Expression != null && target == null)
                        return false;
                    var field = member.Member as System.Reflection.FieldInfo;
                    var property = member.Member as System.Reflection.PropertyInfo;
                    if (field != null)
                        value = field.GetValue(target);
                    else if (property != null && property.GetIndexParameters().Length == 0)
                        value = property.GetValue(target);
                    else
                        return false;
                    return true;
                case ExpressionType.Convert:
                    object operand;
                    var type = Nullable.GetUnderlyingType(e.Type) ?? e.Type;
                    if (!TryEvaluate(((UnaryExpression) e).Operand, out operand) || !(operand is IConvertible) || !(type.IsPrimitive || type.IsEnum))
                        return false;
                    value = type.IsEnum ? Enum.ToObject(type, operand) : Convert.ChangeType(operand, type);
                    return true;
            }
            return false;
        }
    }
}
