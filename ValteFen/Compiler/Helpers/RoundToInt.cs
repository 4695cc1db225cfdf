namespace ValteFen.Compiler.Helpers
{
    /// <summary>
    /// This class rounds decimal and double values to short.
    /// </summary>
    public static class RoundToInt
    {
        /// <summary>
        /// This static function performs the rounding.
        /// </summary>
        /// <param name="d">Decimal d</param>
        /// <returns>Rounded short</returns>
        public static short Round(this decimal d) => (short)Math.Round(d);
        /// <summary>
        /// Adds 0.5 and truncates toward zero. So 2.5 gives 3, but -2.5 gives -2. The decimal
        /// overload uses Math.Round, which turns 2.5 into 2.
        /// </summary>
        public static short? Round(this decimal? d)
        {
            if (d.HasValue)
            {
                const decimal p = 0.5M;
                return (short)(d + p);
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Same add-and-truncate rule as the nullable decimal overload.
        /// </summary>
        public static short? Round(this double? d)
        {
            if (d.HasValue)
            {
                const double p = 0.5;
                return (short)(d + p);
            }
            else
            {
                return null;
            }
        }

    }
}
