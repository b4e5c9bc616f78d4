/*
 * Data shapes for the user profile response: the profile itself, the vehicles, fuel cards and
 * service approvals the user may see, and their nested parts. Session stores these in SessionData,
 * which persists them as JSON. Only two types carry logic: ServiceRecipient formats a one-line
 * address, and Vehicle builds a display label from its status, plate and type.
 */
using System;
using System.Collections.Generic;

namespace norsaFen.Shared.Runtime
{
    /// <summary>
    /// Build identifiers per store channel, which Session fetches from auth/version and keeps in
    /// memory. Inside this namespace this class takes precedence over System.Version, so Session's
    /// Version means this type.
    /// </summary>
    public class Version
    {
        public string VersionBuildAppleAppStore { get; set; }
        public string VersionBuildAppleTestFlight { get; set; }
        public string VersionBuildDroidAppStore { get; set; }
        public string VersionBuildDroidBetaChannel { get; set; }
    }

    /// <summary>
    /// Per-vehicle service settings: identity, UVV flags, one approval rule set per service kind,
    /// the service recipient and the leasing contract.
    /// </summary>
    public class ServiceFreigabe
    {
        public string PlateNumber { get; set; }

        public string Vin { get; set; }
        public DateTime RegistrationDate { get; set; }
        public bool UvvCheckIfNeeded { get; set; }
        public bool UvvOnInvoice { get; set; }
        public bool UvvProtocolAttachedToInvoice { get; set; }

        public Type Type { get; set; }
        public ServiceRecipient ServiceRecipient { get; set; }
        public Service Maintenance { get; set; }
        public Service DamageRepair { get; set; }
        public Service SummerTires { get; set; }
        public Service WinterTires { get; set; }
        public LeasingContract LeasingContract { get; set; }
    }

    /// <summary>
    /// A class named Type in this namespace takes precedence over System.Type here, so
    /// ServiceFreigabe.Type refers to this class.
    /// </summary>
    public class Type
    {
        public string Name { get; set; }
        public string Group { get; set; }
    }


    public class ServiceRecipient {
        public string Name { get; set; }
        public string Additional { get; set; }
        public string Street { get; set; }
        public string Postal { get; set; }
        public string City { get; set; }
        /// <summary>
        /// Joins the parts with spaces and commas, then removes the space left before a comma by an
        /// empty part. Null parts count as empty. For example, Name "A", Additional "", Street
        /// "Main 1", Postal "12345" and City "X" first give "A , Main 1, 12345 X" and then "A, Main
        /// 1, 12345 X".
        /// </summary>
        public override string ToString() {
            return (Name + " " + Additional + ", " + Street + ", " + Postal + " " + City).Replace(" ,", ",");
        }
    }

    /// <summary>
    /// Approval settings for one service kind; ExpenseThreshold stays null when the server sends
    /// none.
    /// </summary>
    public class Service
    {
        public bool ApproveByRALNEDOR { get; set; }
        public bool ApproveByLessor { get; set; }
        public bool ApproveByClient { get; set; }
        public decimal? ExpenseThreshold { get; set; }
    }

    public class LeasingContract
    {
        public string ContractNumber { get; set; }
        public Lessor Lessor { get; set; }
    }

    public class Lessor
    {
        public bool IsAld { get; set; }
        public string Name { get; set; }
        public string Additional { get; set; }
        public string Street { get; set; }
        public string Postal { get; set; }
        public string City { get; set; }
    }


    public class FuelCard
    {
        public string FuelCompany { get; set; }
        public string CustomerNumber { get; set; }
        /// <summary>
        /// The card number is held as a nullable decimal, so leading zeros in a number are not
        /// kept.
        /// </summary>
        public decimal? FuelCardNumber { get; set; }
        public DateTime? ValidUntil { get; set; }
    }

    public class ClientEntity
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }

    public class Department
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }


    /// <summary>
    /// KZF Vehicle Infomation Object
    /// </summary>
    public class Vehicle
    {
        public long Id { get; set; }
        public long ClientId { get; set; }
        public long Nr { get; set; }
        public VehicleStatus Status { get; set; }
        public VehicleType VehicleType { get; set; }
        public VehicleStatistic VehicleStatistic { get; set; }
        public string PlateNumber { get; set; }
        public DateTime? ServiceStartDate { get; set; }
        public DateTime? OrderDate { get; set; }
        public DateTime? RegisterationDate { get; set; }
        public DateTime? UnRegisterationDate { get; set; }
        public bool IsAuthenticated { get; set; }
        public string MakeId { get; set; }

        public string TypeCode { get; set; }
        public int? FuelTypeId { get; set; }

        public string LeasingContractNumber { get; set; }
        public string Lessor { get; set; }
        public string Vin { get; set; }
        public long? SuccessorVehicleId { get; set; }
        public decimal? LastMileage { get; set; }

        public ClientEntity ClientEntity { get; set; }
        public Department Department { get; set; }
        public ClientEntity CostCenter { get; set; }

        /// <summary>
        /// A vehicle whose status Id is 1 shows its plate; any other status, or a missing status,
        /// shows "Bestellt". For example, an active vehicle with plate "B-X 1" and type Ford S-MAX
        /// gives "B-X 1, Ford S-MAX". VehicleType must be set, because its Make and Name are read
        /// without a null check.
        /// </summary>
        public string GetLabel()
        {
            string idString;
            if (Status != null && Status.Id == VehicleStatus.IdActive)
            {
                // in use vehicle, show license plate
                idString = PlateNumber;
            }
            else
            {
                idString = "Bestellt";
            }
            
            // append vehicletype make and name
            return $"{idString}, {VehicleType.Make} {VehicleType.Name}";            
        }
    }

    public class VehicleType
    {
        public int Id { get; set; }
        public string Make { get; set; }
        public string Name { get; set; }
        public int? SchwackeCode { get; set; }
    }

    public class VehicleStatus
    {
        /// <summary>
        /// Status Id of a vehicle in use; GetLabel and the vehicle auto-selection in Session
        /// compare against it.
        /// </summary>
        public const long IdActive = 1;

        public int Id { get; set; } // 1=in Betrieb;2=bestellt;3=ausser Betrieb
        public string Name { get; set; }
    }

    /// <summary>
    /// KZF User Profile Info Object
    /// </summary>
    public class Profile
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public DateTime Created { get; set; }
        public long? ClientId { get; set; }
        public long? DriverId { get; set; }
        public string CustomerServiceAgentName { get; set; }
        public string CustomerServiceAgentMail { get; set; }
        public string CustomerServiceAgentPhone { get; set; }
        /// <summary>
        /// Raw feature names; Session turns them into Feature values and drops names that do not
        /// parse.
        /// </summary>
        public List<string> Features { get; set; }

        /// <summary>
        /// Session copies this into its own RestrictCategoryBrands, using an empty dictionary when
        /// it is null.
        /// </summary>
        public Dictionary<int, List<string>> RestrictCategoryBrands { get; set; }
    }

    /// <summary>
    /// KZF User Profile Info Response Object
    /// </summary>
    public class ProfileResponse
    {
        /// <summary>
        /// If this is null in the response to the GET profile call, Session clears the login token.
        /// </summary>
        public Profile Profile { get; set; }
        public List<Vehicle> Vehicles { get; set; }
        public List<FuelCard> FuelCards { get; set; }
        public List<ServiceFreigabe> ServiceFreigaben { get; set; }
    }
}
