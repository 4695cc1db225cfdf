/*
 * Maps one vehicle row of the Vin_Detail table through data annotations, with length limits on
 * most text columns and date-only storage for the date fields. Some values are stored as text,
 * such as DaysOnLot, which CreateVinDetail fills from an integer. EquipmentGroup can also be
 * reached as Pep without adding a column.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Precision.Common.Data
{
    [Table("Vin_Detail")]
    public class VinDetail
    {
        public int DealerID { get; set; }
        /// <summary>
        /// Vehicle is the only property marked Required; its empty-string default fails Required
        /// validation by default, so it must be set before the row is validated.
        /// </summary>
        [Required, StringLength(50)] public string Vehicle { get; set; } = string.Empty;
        [StringLength(10)] public string DealerCode { get; set; } = string.Empty;
        public string Available { get; set; }
        /// <summary>
        /// The date column type keeps only the calendar day, so any time of day in CreatedDateTime
        /// is not stored.
        /// </summary>
        [Column(TypeName = "date")] public DateTime CreatedDateTime { get; set; }
        [StringLength(50)] public string VIN { get; set; } = string.Empty;
        public int ModelYear { get; set; }
        [StringLength(50)] public string OrderType { get; set; }
        [StringLength(50)] public string OrderNumber { get; set; }
        [StringLength(50)] public string CatalogCode { get; set; }
        [StringLength(50)] public string Status { get; set; }
        [StringLength(25)] public string CTP { get; set; }
        /// <summary>
        /// Stored as text; CreateVinDetail fills it from ExtractVin's integer count.
        /// </summary>
        [StringLength(50)] public string DaysOnLot { get; set; }
        [StringLength(50)] public string Body { get; set; }
        [StringLength(50)] public string EquipmentGroup { get; set; }
        /// <summary>
        /// Reading or writing Pep goes straight to EquipmentGroup, so the value is stored once, in
        /// the EquipmentGroup column.
        /// </summary>
        [NotMapped]
        public string Pep { get => EquipmentGroup; set => EquipmentGroup = value; }
        [StringLength(50)] public string Engine { get; set; }
        [StringLength(50)] public string Trans { get; set; }
        [StringLength(50)] public string Paint { get; set; }
        [StringLength(50)] public string TuTone { get; set; }
        [StringLength(50)] public string Trim { get; set; }
        [StringLength(50)] public string Wheelbase { get; set; }
        [StringLength(50)] public string Tow { get; set; }
        [StringLength(50)] public string Wheels { get; set; }
        [StringLength(50)] public string Axle { get; set; }
        [StringLength(50)] public string Tires { get; set; }
        [StringLength(50)] public string Emission { get; set; }
        public int? DaysAgoSold { get; set; }
        public int? AllocationWeek { get; set; }
        [Column(TypeName = "date")] public DateTime? ScheduledDate { get; set; }
        [Column(TypeName = "date")] public DateTime? ProductionDate { get; set; }
        [Column(TypeName = "date")] public DateTime? ShipDate { get; set; }
        [Column(TypeName = "date")] public DateTime? ArrivalDate { get; set; }
        [Column(TypeName = "date")] public DateTime? SoldDate { get; set; }
        [StringLength(10)] public string PriorDealer { get; set; }
        [StringLength(50)] public string Trade { get; set; }
        [StringLength(50)] public string OrderSource { get; set; }
        [StringLength(50)] public string Roof { get; set; }
        [StringLength(50)] public string Navigation { get; set; }
        [StringLength(50)] public string Option1 { get; set; }
        [StringLength(50)] public string Option2 { get; set; }
        [StringLength(50)] public string Option3 { get; set; }
        [StringLength(50)] public string Package1 { get; set; }
        [StringLength(50)] public string Package2 { get; set; }
        [StringLength(50)] public string Package3 { get; set; }
        /// <summary>
        /// Holds the sorted, comma-joined codes of features that have no column of their own, up to
        /// 800 characters.
        /// </summary>
        [StringLength(800)] public string Extra { get; set; }
        /// <summary>
        /// SetPowertrain fills this from the last character of Engine and of Trans, e.g. "B/G",
        /// which fits the 10-character limit.
        /// </summary>
        [StringLength(10)] public string Powertrain { get; set; }
        [StringLength(50)] public string Paint2 { get; set; }
    }
}
