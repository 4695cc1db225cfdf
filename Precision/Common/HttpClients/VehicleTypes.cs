namespace Precision.Common.HttpClients
{
    public enum VehicleTypes
    {
        /// <summary>
        /// Names are single letters, so they may be compared or serialized by name.
        /// </summary>
        C,  // Cars
        T,  // Trucks
        U   // Utility
    }
}
