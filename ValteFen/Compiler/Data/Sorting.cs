/*
 * Holds four sort parts, indexed by Position, and joins them into one underscore-separated key.
 */
using System.Linq;

namespace ValteFen.Compiler.Data
{
    public class Sorting
    {
        public enum Position
        {
            CategorySort = 0,
            Upperbound = 1,
            CustomSort = 2,
            Lowerbound = 3
        }

        /// <summary>
        /// Each slot is indexed by the integer value of a Position member.
        /// </summary>
        public readonly string[] Args = new string[4];

        public Sorting()
            : base()
        {
        }

        private Sorting(string[] args)
            : this()
        {
            Args = args;
        }

        public Sorting Copy()
        {
            // Gives the copy its own array, so a Set call on one does not change the other.
            return new Sorting(this.Args.ToArray());
        }

        /// <summary>
        /// Changes this instance and returns it, so calls can be chained.
        /// </summary>
        public Sorting Set(Position position, string value)
        {
            this.Args[(int)position] = value;
            return this;
        }

        public override string ToString()
        {
            // Null parts join as empty, so setting only CategorySort "A" and CustomSort "C" gives
            // "A__C_".
            return string.Join("_", Args);
        }
    }
}
