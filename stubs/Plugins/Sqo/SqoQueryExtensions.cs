// Stand-in for the Siaqodb object database: LINQ on a query (Where keeps it a query; a condition is handed to the database).
using System;
using System.Linq;
using System.Linq.Expressions;

namespace Sqo {
    public static class SqoQueryExtensions {
        public static ISqoQuery<T> Where<T>(this ISqoQuery<T> query, Expression<Func<T, bool>> expression) {
            return (query as SqoQuery<T> ?? new SqoQuery<T>(query)).Where(expression);
        }

        public static bool Any<T>(this ISqoQuery<T> query, Expression<Func<T, bool>> expression) {
            return Enumerable.Any(query.Where(expression));
        }

        public static T FirstOrDefault<T>(this ISqoQuery<T> query, Expression<Func<T, bool>> expression) {
            return Enumerable.FirstOrDefault(query.Where(expression));
        }
    }
}
