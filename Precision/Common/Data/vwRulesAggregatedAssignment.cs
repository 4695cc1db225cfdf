/*
 * Maps rule assignments for a vehicle. The class has no Table attribute, so the source name comes
 * from Entity Framework convention. The key is made of RuleID, RuleDesc and VehicleName.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Precision.Common.Data
{
    public class vwRulesAggregatedAssignment 
    {
        [Key]
        [Column(Order = 0)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int RuleID { get; set; }
        /// <summary>
        /// RuleDesc has no StringLength, yet it is part of the key, so the full text takes part in
        /// identity.
        /// </summary>
        [Key]
        [Column(Order = 1)]
        public string RuleDesc { get; set; }
        [Key]
        [Column(Order = 2)]
        [StringLength(50)]
        public string VehicleName { get; set; }
        public string CustomComment { get; set; }
        [StringLength(50)]
        public string RunCondition { get; set; }
        [StringLength(8000)]
        public string Criteria { get; set; }
        /// <summary>
        /// Nullable flags keep "not set" separate from false, so callers must handle null
        /// explicitly.
        /// </summary>
        public bool? IsNegativeRule { get; set; }
        [StringLength(50)]
        public string ApplyCriteriaTo { get; set; }
        public bool? AutoAddCriteria { get; set; }
        /// <summary>
        /// The 8000-character limit matches the largest non-max varchar size.
        /// </summary>
        [StringLength(8000)]
        public string AssignedGroups { get; set; }
        [StringLength(8000)]
        public string AssignedDealers { get; set; }
        /// <summary>
        /// Both effective and expiry dates use minute-precision smalldatetime and may be null.
        /// </summary>
        [Column(TypeName = "smalldatetime")]
        public DateTime? EffectDate { get; set; }
        [Column(TypeName = "smalldatetime")]
        public DateTime? ExpDate { get; set; }
        public bool? IsWarning { get; set; }
        [StringLength(50)]
        public string ApplyRunConditionTo { get; set; }
    }
}
