/*
 * Maps a row of table Wbdo_Translation_ keyed by WersCode; ConcepCode yields PrefConcepCode
 * whenever it is non-null and falls back to WbdoConcepCode otherwise.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Precision.Common.Data
{
  [System.ComponentModel.DataAnnotations.Schema.Table("Wbdo_Translation_")]
  public class WbdoTranslation
  {
    [Key]
    public string? WersCode { get; set; }
    
    public string? VehicleKey { get; set; }   
    public string? WbdoConcepCode { get; set; }
    public string? PrefConcepCode { get; set; }
    public string? ConcepCode => PrefConcepCode == null ? WbdoConcepCode: PrefConcepCode;
  }
}
