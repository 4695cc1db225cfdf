/*
 * Declares a method-level ordering attribute and helpers that split a sequence into consecutive
 * fixed-size arrays, with an optional per-chunk transform.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValteFen.Compiler
{
    [AttributeUsage(
        AttributeTargets.Method, 
        AllowMultiple = false)]
  
    public class ValidateOrderAttribute : Attribute
    {
        /// <summary>
        /// A double allows an order value to be placed between two existing ones, such as 1.5
        /// between 1 and 2.
        /// </summary>
        public double Order { get; private set; }

        public ValidateOrderAttribute(double order)
        {
            Order = order;
        }
    }



    public static class DataIntegrityExtensions
    {
        /// <summary>
        /// Each element's position divided by chunkSize picks its chunk, so five items with size 2
        /// give [0,1], [2,3], [4]. A chunkSize of zero throws DivideByZeroException during ToList.
        /// </summary>
        public static List<T[]> ChunkBy<T>(this IEnumerable<T> source, int chunkSize)
        {
            return source
                .Select((x, i) => new { Index = i, Value = x })
                .GroupBy(x => x.Index / chunkSize)
                .Select(x => x.Select(v => v.Value).ToArray())
                .ToList();
        }

        /// <summary>
        /// This overload takes a second argument of a transform delegate, which is applied for each nested chunk.
        /// </summary>
        public static List<T[]> ChunkBy<T>(this IEnumerable<T> source, int chunkSize, Func<IEnumerable<T>, IEnumerable<T>> transform)
        {
            // The transform runs on each chunk before it becomes an array, so the resulting arrays
            // can differ in length from chunkSize.
            return source
                .Select((x, i) => new { Index = i, Value = x })
                .GroupBy(x => x.Index / chunkSize)
                .Select(g => g.Select(v => v.Value))
                .Select(x => transform(x).ToArray())
                .ToList();
        }
    }
}
