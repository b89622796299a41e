/*
 * The vehicle of an imported task: identification, registration, owner and engineering data, as
 * the SAXIF import reads them. Written inside AutoTaxModel by the XmlSerializer.
 */
namespace SelviRex.Models
{
    public class Vehicle
    {
        public string VIN { get; set; }
        public string ManufacturerName { get; set; }
        public string ModelName { get; set; }
        public string SubModelName { get; set; }

        public string PlateNumber { get; set; }
        public string FirstRegistrationDate { get; set; }
        public string RegistrationCountry { get; set; }
        public string NextTechCheck { get; set; }
        public string NextEmissionTest { get; set; }

        public string VehicleOwnerSalutation { get; set; }
        public string VehicleOwnerFirstName { get; set; }
        public string VehicleOwnerLastName { get; set; }

        public string EnginePower { get; set; }
        public string EngineSize { get; set; }
        public string EngineType { get; set; }
        public string CurbWeight { get; set; }
        public string GrossWeight { get; set; }
        public string Color { get; set; }
        public string Mileage { get; set; }
        public string MileageUnit { get; set; }
        public string VehicleKind { get; set; }
    }
}
