// Stand-in for the AltLinq library (namespace AltLinq): the LINQ operators the game calls, forwarded to System.Linq.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using L = System.Linq.Enumerable;

namespace AltLinq
{
    public static class Enumerable
    {
        public static bool Any<T>(this IEnumerable<T> source) { return L.Any(source); }
        public static bool Any<T>(this IEnumerable<T> source, Func<T, bool> predicate) { return L.Any(source, predicate); }
        public static int Count<T>(this IEnumerable<T> source) { return L.Count(source); }
        public static IEnumerable<T> Where<T>(this IEnumerable<T> source, Func<T, bool> predicate) { return L.Where(source, predicate); }
        public static IEnumerable<R> Select<T, R>(this IEnumerable<T> source, Func<T, R> selector) { return L.Select(source, selector); }
        public static IEnumerable<R> SelectMany<T, R>(this IEnumerable<T> source, Func<T, IEnumerable<R>> selector) { return L.SelectMany(source, selector); }
        public static IEnumerable<T> DistinctBy<T, K>(this IEnumerable<T> source, Func<T, K> keySelector) { return L.DistinctBy(source, keySelector); }
        public static IOrderedEnumerable<T> OrderBy<T, K>(this IEnumerable<T> source, Func<T, K> keySelector) { return L.OrderBy(source, keySelector); }
        public static IEnumerable<T> Cast<T>(this IEnumerable source) { return L.Cast<T>(source); }
        public static IEnumerable<T> OfType<T>(this IEnumerable source) { return L.OfType<T>(source); }
        public static T First<T>(this IEnumerable<T> source) { return L.First(source); }
        public static T FirstOrDefault<T>(this IEnumerable<T> source) { return L.FirstOrDefault(source); }
        public static T FirstOrDefault<T>(this IEnumerable<T> source, Func<T, bool> predicate) { return L.FirstOrDefault(source, predicate); }
        public static List<T> ToList<T>(this IEnumerable<T> source) { return L.ToList(source); }
        public static T[] ToArray<T>(this IEnumerable<T> source) { return L.ToArray(source); }
    }
}
