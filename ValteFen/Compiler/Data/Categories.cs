/*
 * String constants name the reporting periods and categories, each holding its own identifier
 * through nameof, so Previous is "Previous". Static arrays group them for iteration.
 */
namespace ValteFen.Compiler.Data
{
    public class Periods
    {
        public const string Previous = nameof(Previous);
        public const string Current = nameof(Current);
        public const string Combined = nameof(Combined);
        /// <summary>
        /// A public static array field, not read-only, so a change to an element is seen by every
        /// reader.
        /// </summary>
        public static string[] AllPeriods = new[] { Previous, Current, Combined };
    }

    public static class Categories
    {
        public const string Body = nameof(Body);
        public const string Pep = nameof(Pep);
        public const string Paint = nameof(Paint);
        public const string Powertrain = nameof(Powertrain);
        public const string BodyPep = nameof(BodyPep);
        public const string Entity = nameof(Entity);
        public static string[] AllCategories = new[] { Body, Pep, Powertrain, BodyPep, Entity };
    }
}
