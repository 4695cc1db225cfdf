/*
 * Maps the Global_Password table: an ID key, a required password string of at most 50 characters,
 * and its last update time.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Precision.Common.Data;

[Table("Global_Password")]
public class Global_Password
{
    [Column("ID")]
    public int Id { get; set; }

    [Required]
    [Column("GlobalPassword")]
    [StringLength(50)]
    public string GlobalPassword { get; set; }

    [Column(TypeName = "datetime")]
    public DateTime UpdatedOn { get; set; }
}
