namespace Precision.Common.Data
{
    /// <summary>
    /// An inventory reframing entry: the short code a region uses for a body and pep build, and
    /// its key.
    /// </summary>
    public class ReframingCode
    {
        public int ReframingKey { get; set; }
        public string ShortCode { get; set; }
        public string VehicleName { get; set; }
        public string RegionCode { get; set; }
        public string Body { get; set; }
        public string Pep { get; set; }
        public string Build { get; set; }
    }
}
