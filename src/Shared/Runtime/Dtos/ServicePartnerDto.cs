/*
 * Plain transfer shapes for an address, a service partner and a vehicle, made of settable
 * properties with no logic.
 */
using System;

namespace norsaFen.Shared.Runtime.Dtos
{
    public class AddressDto
    {
        public int Id { get; set; }
        public string Salutation { get; set; }
        public string Name { get; set; }
        public string Street { get; set; }
        public string City { get; set; }
        public string Zip { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
    }

    public class ServicePartnerDto
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string Street { get; set; }
        public string ZipCode { get; set; }
        public string City { get; set; }
    }

    public class VehicleDto
    {
        public int Id { get; set; }
        public string PlateNumber { get; set; }
        /// <summary>
        /// Nullable, so a vehicle without a known registration date or mileage deserializes to null
        /// rather than to a default value.
        /// </summary>
        public DateTime? RegistrationDate { get; set; }
        public string Vin { get; set; }
        public decimal? Mileage { get; set; }
    }
}
