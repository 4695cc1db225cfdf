/*
 * Describes one entity of a vehicle catalog entry. Entity, body, engine, transmission, wheelbase
 * and peps each have an ID field and a matching text field, and Description and Powertrain are
 * added. No table or key attributes are declared.
 */
namespace Precision.Common.Data
{
    public class VehicleEntity
    {
        public string VehicleCatalogId { get; set; }
        public string EntityId { get; set; }
        public string Description { get; set; }
        public string BodyId { get; set; }
        public string EngineId { get; set; }
        public string TransmissionId { get; set; }
        public string WheelbaseId { get; set; }
        public string PepIds { get; set; }
        public string Entity { get; set; }
        public string Body { get; set; }
        public string Engine { get; set; }
        public string Transmission { get; set; }
        public string Wheelbase { get; set; }
        public string Peps { get; set; }
        public string Powertrain { get; set; }
    }
}
