/*
 * Exposes the vwCurrentVehicles mapping through VehicleBase's columns and adds no members of its
 * own.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Precision.Common.Data;

[Table("vwCurrentVehicles")]
public class Vehicle : VehicleBase, IVehicle { }
