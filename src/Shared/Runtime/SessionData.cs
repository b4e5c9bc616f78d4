/*
 * Persisted state of the signed-in session, serialized whole with Newtonsoft.Json to one file in
 * the user's personal folder. Session reads and writes these properties and calls Save.
 * RestoreSessionDataFromFile loads the file or starts empty, and DemoData builds a fixed offline
 * session.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace norsaFen.Shared.Runtime
{
    public class SessionData
    {
        public const string Filename = "sessionData.json";
        /// <summary>
        /// Login token value that marks demo mode; IsDemo compares LoginToken against it.
        /// </summary>
        private const string TestToken = "test";

        public SessionData()
        {
            // Vehicles starts as an empty list so DemoData can add to it; the other lists stay
            // null until set.
            Vehicles = new List<Vehicle>();
        }

        public long? VehicleId { get; set; }

        /// <summary>
        /// Returns a <see cref="SessionData"/> that can be used when QuameDex is running in demo mode.
        /// This will always return identical session data.
        /// </summary>
        public static SessionData DemoData()
        {
            // Built fresh on every call with the demo token, a profile, one active vehicle that
            // VehicleId points at, and both terms flags set.
            var sessionData = new SessionData
            {
                LoginToken = TestToken
            };

            // Created uses the current time, so this field differs between calls.
            sessionData.Profile = new Profile
            {
                Name = "",
                ClientId = 285,
                Created = DateTime.Now,
                DriverId = 1,
                Id = 1
            };

            sessionData.VehicleId = 1;
            sessionData.Vehicles.Add(new Vehicle()
            {
                ClientId = 285,
                Id = 1,
                LastMileage = 1,
                Nr = 1,
                OrderDate = null,
                PlateNumber = "",
                ServiceStartDate = new DateTime(2015, 1, 1),
                Vin = "VWV3232555333",
                RegisterationDate = new DateTime(2015, 5, 10),
                LeasingContractNumber = "438837/3332",
                VehicleType = new VehicleType
                {
                    Make = "Ford",
                    Name = "S-MAX"
                },
                Status = new VehicleStatus
                {
                    Id = 1,
                    Name = "In Betrieb"
                }
            });

            sessionData.HasTermsOfUsageBeenAccepted = true;
            sessionData.HasSpecialTermsOfUsageForClientBeenAccepted = true;


            return sessionData;

        }

        /// <summary>
        /// Reads the JSON file when it exists; otherwise returns new data with an empty vehicle
        /// list. A file that fails to parse throws from DeserializeObject.
        /// </summary>
        public static SessionData RestoreSessionDataFromFile()
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), Filename);
            if (File.Exists(path))
            {
                return JsonConvert.DeserializeObject<SessionData>(File.ReadAllText(path));
            }

            return new SessionData { Vehicles = new List<Vehicle>() };
        }

        /// <summary>
        /// Deletes the session file; File.Delete does not throw when the file is absent.
        /// </summary>
        public static void Remove()
        {
            File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), Filename));
        }

        public string LoginToken { get; set; }
        public IList<Vehicle> Vehicles { get; set; }
        public List<FuelCard> FuelCards { get; set; }
        public List<ServiceFreigabe> ServiceFreigaben { get; set; }
        public List<CashExpenseItem> CashExpenseItems { get; set; }
        public CashExpenseHeader CashExpense { get; set; }
        public Profile Profile { get; set; }
        public string DeviceToken { get; set; }
        public string DeviceTokenOld { get; set; }
        public string Iban { get; set; }
        public DateTime LastProfileSync { get; set; }

        public bool HasTermsOfUsageBeenAccepted { get; set; }
        public bool HasSpecialTermsOfUsageForClientBeenAccepted { get; set; }

        /// <summary>
        /// Overwrites the whole file with all public readable properties, including the computed
        /// IsDemo.
        /// </summary>
        public void Save()
        {
            string fileContent = JsonConvert.SerializeObject(this);
            File.WriteAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), Filename),
                fileContent);
        }

        public bool IsDemo
        {
            get
            {
                // Calls Equals on the constant, so a null LoginToken simply gives false.
                return TestToken.Equals(LoginToken);
            }
        }
    }
}
