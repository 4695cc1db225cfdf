namespace Posh.Data
{
    /// <summary>
    /// Model that holds values about option prioirty on ValteFen Calculator Configuration.
    /// </summary>
    public class ValteFenCalculatorOptionPriority
    {
        /// <summary>
        /// Name of the vehicle calculator applies to
        /// </summary>
        public string VehicleName { get; set; } = string.Empty;

        /// <summary>
        /// Collection of high priority options
        /// </summary>
        public string HighPriorityOptions { get; set; } = string.Empty;

        /// <summary>
        /// Collection of Medium priority option
        /// </summary>
        public string MediumPriorityOptions { get; set; } = string.Empty;
    }
}
