namespace Precision.Common.Data
{
    /// <summary>
    /// Progress values stored as text; renaming a value breaks matching against data already
    /// stored.
    /// </summary>
    public static class OrderProgress
    {
        public const string Partial = "Partial";     // Very small Dataset.
        public const string New = "New";             // Still being Downloaded.
        public const string Draft = "Draft";         // Initial WBDO version of the order.
        public const string Saved = "Saved";         // Order updated in WBDO, but not yet Submitted.
        public const string Submitted = "Submitted"; // Order Sent to Plant.
        public const string Confirmed = "Confirmed"; // Order Confirmed by the manufacturer.
        /// <summary>
        /// Stored text is "Retrying", not "Retry".
        /// </summary>
        public const string Retry = "Retrying";      // Order Not Found in System Generated Report, check again.
        /// <summary>
        /// Comment speaks of stale hours, but the threshold itself is kept elsewhere.
        /// </summary>
        public const string Stale = "Stale";         // After this number of stale hours, order is of no interest to anyone.

        // Plant Orders with these Progress are the ones that are WBDO_Orders.
        public const string Failed = "Failed";       // Order Submission Failure.
        public const string Rejected = "Rejected";   // Order Submission Confuguration Failure.
        /// <summary>
        /// Stored text is "ERR", not "Invalid"; compare against the constant, not the member name.
        /// </summary>
        public const string Invalid = "ERR";         // Order rejected due to malformed data

        public const string AuditFailed = "AuditFailed"; // Order was submitted, but not confirmed by the Audit Report.

        public const string Old = "Old";
        public const string Pending = "Pending";
        public const string Saving = "Saving";
        
        public const string Confirming = "Confirming"; // Order has been confirmed at least once
    }
}
