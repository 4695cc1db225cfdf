namespace Precision.Common.Data
{
    /// <summary>
    /// An order an analyst placed (Analyst_Order): the dealer-ordering order, when it was created
    /// here, its options and reframing key.
    /// </summary>
    public class AnalystOrder : WbdoOrder
    {
        public DateTime? CreatedOn { get; set; }

        public string Options { get; set; }

        public int? ReframingKey { get; set; }
    }
}
