/*
 * Holds row shapes for inventory reframing per vehicle: per-concept weights, reframing rows keyed
 * by region and short code, and controlled options per country.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace ValteFen.Compiler.Data
{
    /// <summary>
    /// Maps to the table named in the attribute; the class name is not used as the table name.
    /// </summary>
    [Table("Inventory_Reframing_Weight")]
    public class InventoryReframingWeight
    {
        public string VehicleName { get; set; }
        public string ConcepCode { get; set; }
        public decimal Weight { get; set; }
    }

    public class InventoryReframing
    {
        public string VehicleName { get; set; }
        public string RegionCode { get; set; }
        public string ShortCode { get; set; }

        string _categoryCode;
        public string Body { get; set; }
        public string Pep { get; set; }
        /// <summary>
        /// Built on first read and cached, so later changes to Body or Pep are not reflected. Body
        /// "A" and Pep "B" give "A-B"; a null part becomes empty, as in "-B".
        /// </summary>
        public string CategoryCode
        {
            get
            {
                if (this._categoryCode == null)
                {
                    this._categoryCode = Body + "-" + Pep;
                }

                return this._categoryCode;
            }
        }

        /// <summary>
        /// Cache for Options, which splits Build on commas, drops empty entries and compares
        /// case-insensitively; a null Build yields an empty set. The Obsolete attribute is marked
        /// as an error, so any use of Options fails to compile.
        /// </summary>
        HashSet<string> _options;
        /// <summary>
        /// Deprectaed see <seealso cref="Build"/> instead.
        /// </summary>
        [Obsolete("Use Build instead of Options", true)]
        public HashSet<string> Options => this._options ??= this.Build?.Split(",", StringSplitOptions.RemoveEmptyEntries).ToHashSet(StringComparer.OrdinalIgnoreCase) ?? new();

        public string Build { get; set; }
        public string Weights { get; set; }
    }

    [Table("vwInventory_Reframing_Controlled_Option")]
    public class InventoryReframingControlledOption
    {
        public string VehicleName { get; set; }
        /// <summary>
        /// The ConcepCode property reads the ConcepId column of the view.
        /// </summary>
        [Column("ConcepId")]
        public string ConcepCode { get; set; }
        public string Country {get;set;}
    }
}
