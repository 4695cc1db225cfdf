/*
 * Row of Extract_History recording a processed file's run, modified time, report date, result
 * code, text and hash.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Precision.Common.Data
{
    [Table("Extract_History")]
    public class ExtractHistory
    {
        [StringLength(500)]
        public string? FileName { get; set; }
        
        public int RunKey { get; set; }
        [Column(TypeName = "datetime")]
        public DateTime FileModifiedDate { get; set; }
        /// <summary>
        /// Stored as a date column, so any time of day is dropped on save.
        /// </summary>
        [Column(TypeName = "date")]
        public DateTime? ReportDate { get; set; }
        public ResultCodes ResultCode { get; set; }
        public string? ResultText { get; set; }
        public string? FileHash { get; set; }
    }
}
