/*
 * Read-only mapping of the vwRTOM view. Every property except FileName forms a composite key of
 * eleven columns, ordered 0 to 10.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Precision.Common.Data
{
    [Table("vwRTOM")]
    public class vwRTOM
    {
        /// <summary>
        /// Entity Framework needs Column Order on every key part to know the composite key's column
        /// sequence.
        /// </summary>
        [Key]
        [Column(Order = 0)]
        [StringLength(83)]
        public string ID { get; set; }
        [StringLength(50)]
        public string FileName { get; set; }
        [Key]
        [Column(Order = 1)]

        public DateTime ReportDate { get; set; }
        /// <summary>
        /// DatabaseGeneratedOption.None stops Entity Framework from treating this numeric key as
        /// store-generated, so its value comes from the row itself.
        /// </summary>
        [Key]
        [Column(Order = 2)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int DealerID { get; set; }
        [Key]
        [Column(Order = 3)]
        [StringLength(15)]
        public string DealerCode { get; set; }
        [Key]
        [Column(Order = 4)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public short ModelYear { get; set; }
        [Key]
        [Column(Order = 5)]
        [StringLength(7)]
        public string ProdCycle { get; set; }
        [Key]
        [Column(Order = 6)]
        [StringLength(5)]
        public string Week { get; set; }
        [Key]
        [Column(Order = 7)]
        [StringLength(50)]
        public string Vehicle { get; set; }

        [Key]
        [Column(Order = 8)]
        public byte Allocation { get; set; }

        [Key]
        [Column(Order = 9)]
        public byte Scheduled { get; set; }

        /// <summary>
        /// smalldatetime keeps only minute precision, so seconds in a DateTime are lost when values
        /// are compared against this key.
        /// </summary>
        [Key]
        [Column(Order = 10, TypeName = "smalldatetime")]
        public DateTime CreatedDateTime { get; set; }
    }
}
