using Precision.Common.Data;
using System.ComponentModel.DataAnnotations.Schema;

namespace ValteFen.Compiler.Data
{
    /// <summary>
    /// The outcome of compiling one dealer vehicle: when, whether it was imported, why not, and
    /// the report headers of the current and previous files as JSON.
    /// </summary>
    public class ValteFenProgress
    {
        public int DealerID { get; set; }
        public string DealerCode { get; set; }
        public string VehicleName { get; set; }
        public DateTime UpdatedOn { get; set; }
        public DateTime? CompiledOn { get; set; }
        public bool Imported { get; set; }
        public string Message { get; set; }
        public string CurReportInfo { get; set; }
        public string PreReportInfo { get; set; }

        [NotMapped]
        public DealerVehicle DealerVehicle { get; set; }
    }

    /// <summary>
    /// The category names, for nameof.
    /// </summary>
    public enum ValteFenCategory { Body, Pep, Paint, Powertrain, BodyPep, Entity, Options, Trim }

    /// <summary>
    /// A body code left out of the body summary, in one region or (without a region) in all.
    /// </summary>
    public class CodesToExcludeFromBodySummary : ValteFen_CodesToExcludeFromBodySummary
    {
    }
}
