/*
 * Holds the signed-in state of the app and the calls that change it. Session wraps a SessionData
 * instance that is written to a JSON file, and an ApiClient whose token mirrors the stored login
 * token. Login, code requests and logout go to auth endpoints. RefreshProfileAsync pulls the
 * profile, vehicles, fuel cards and service approvals, picks a current vehicle and raises
 * ProfileChanged. Some setters save at once, while others (Iban, CashExpenseItems, the device
 * tokens) only change memory until a later Save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using norsaFen.Shared.Api;
using norsaFen.Shared.DeviceManagement;
using norsaFen.Shared.Runtime.Dtos;

namespace norsaFen.Shared.Runtime
{
    public class Session
    {
        #region Propeties

        /// <summary>
        /// Process-wide instance. RequestCodeAsync and UpdateDeviceToken read device tokens from
        /// here rather than from the instance they are called on, so it must be set first.
        /// </summary>
        public static Session Current { get; set; }

        private readonly SessionData sessionData;

        /// <summary>
        /// Raised after RefreshProfileAsync and whenever CurrentVehicleId is set.
        /// </summary>
        public event EventHandler<EventArgs> ProfileChanged;


        /// <summary>
        /// In-memory cache of the version info for this instance; it is not written to the session
        /// file.
        /// </summary>
        Version version { get; set; }

        #region Logged In User

        /// <summary>
        /// Reads from the ApiClient but writes to both the ApiClient and the stored session, then
        /// saves, so the two stay in step only when changed through this setter.
        /// </summary>
        public String Token
        {
            get
            {
                return ApiClient.AuthenticationToken;
            }
            set
            {
                // store new value
                sessionData.LoginToken = value;
                ApiClient.AuthenticationToken = value;
                sessionData.Save();
            }
        }

        public Data.Partner Partner { get; set; }

        public String Iban
        {
            get
            {
                return sessionData.Iban;
            }
            // Changes memory only; the value reaches the file at the next Save, for example
            // through SaveSessionData.
            set
            {
                // store new value
                sessionData.Iban = value;
            }
        }

        public List<CashExpenseItem> CashExpenseItems
        {
            get
            {
                return sessionData.CashExpenseItems;
            }
            set
            {
                // store new value
                sessionData.CashExpenseItems = value;
            }
        }

        #endregion

        #region Client Specific

        public ApiClient ApiClient { get; }

        /// <summary>
        /// Based on the stored token, not the ApiClient one; a null or empty token means not signed
        /// in and stops RefreshProfileAsync early.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return !string.IsNullOrEmpty(sessionData.LoginToken);
            }
        }

        public bool HasTermsOfUsageBeenAccepted
        {
            get
            {
                return sessionData.HasTermsOfUsageBeenAccepted;
            }
            set
            {
                sessionData.HasTermsOfUsageBeenAccepted = value;
                sessionData.Save();
            }
        }

        public bool HasSpecialTermsOfUsageForClientBeenAccepted
        {
            get
            {
                return sessionData.HasSpecialTermsOfUsageForClientBeenAccepted;
            }
            set
            {
                sessionData.HasSpecialTermsOfUsageForClientBeenAccepted = value;
                sessionData.Save();
            }
        }

        /// <summary>
        /// Lets callers persist changes made through setters that do not save on their own, such as
        /// Iban, CashExpenseItems or the device tokens.
        /// </summary>
        public void SaveSessionData()
        {
            sessionData.Save();
        }

        public Profile Profile { get { return sessionData.Profile; } }

        public DateTime LastProfileSync { get { return sessionData.LastProfileSync; } }

        #endregion

        /// <summary>
        /// Looks up the selected id in the stored vehicles. The result is null when nothing is
        /// selected or the id is not in the list, and SingleOrDefault throws if two vehicles share
        /// the id.
        /// </summary>
        public Vehicle CurrentVehicle => sessionData.Vehicles.SingleOrDefault(v => v.Id == CurrentVehicleId);

        public long? CurrentVehicleId
        {
            get
            {
                return sessionData.VehicleId;
            }
            // Saves at once and raises ProfileChanged, even when the value is unchanged.
            set
            {
                // store new value
                sessionData.VehicleId = value;
                sessionData.Save();

                // notify subscribers about profile change
                OnProfileChanged();
            }

        }

        public CashExpenseHeader CashExpense
        {
            get
            {
                return sessionData.CashExpense;
            }
        }

        public List<FuelCard> FuelCards
        {
            get
            {
                return sessionData.FuelCards;
            }
        }

        public List<ServiceFreigabe> ServiceFreigaben
        {
            get
            {
                return sessionData.ServiceFreigaben;
            }
        }

        public bool IsDemo
        {
            get
            {
                return sessionData.IsDemo;
            }
        }

        public string DeviceToken
        {
            get
            {
                return sessionData.DeviceToken;
            }
            set
            {
                sessionData.DeviceToken = value;
            }
        }

        public string DeviceTokenOld
        {
            get
            {
                return sessionData.DeviceTokenOld;
            }
            set
            {
                sessionData.DeviceTokenOld = value;
            }
        }

        /// <summary>
        /// Parsed from the profile's feature names at construction and after each profile refresh.
        /// </summary>
        public List<Feature> ActivatedFeatures { get; set; }

        public Dictionary<int, List<string>> RestrictCategoryBrands { get; set; }

        #endregion

        public static void InitDemoSession()
        {
            // Replaces Current with a session built on the fixed demo data, whose token makes
            // IsDemo true.
            Current = new Session(SessionData.DemoData());
        }

        /// <summary>
        /// The chained constructor runs first; both collections are then set again to new empty
        /// ones.
        /// </summary>
        public Session() : this(new SessionData())
        {
            ActivatedFeatures = new List<Feature>();
            RestrictCategoryBrands = new Dictionary<int, List<string>>();
        }

        public Session(SessionData sessionData)
        {
            // Features and restrictions come from the stored profile, falling back to empty
            // collections when there is no profile.
            this.ActivatedFeatures = CastFeatures(sessionData.Profile?.Features);
            this.RestrictCategoryBrands = sessionData.Profile?.RestrictCategoryBrands;
            if (this.RestrictCategoryBrands == null)
                this.RestrictCategoryBrands = new Dictionary<int, List<string>>();

            this.sessionData = sessionData;
            // The API base URL comes from the NORSAFEN_API_URL environment variable, with a
            // built-in default. The client starts with the stored token, so a restored session
            // stays signed in.
            ApiClient = new ApiClient(Environment.GetEnvironmentVariable("NORSAFEN_API_URL") ?? "https://reporting.fleetportal.example/api/mobile")
            {
                AuthenticationToken = sessionData.LoginToken
            };
        }

        /// <summary>
        /// Asks the server for a code for the trimmed user name, sending the device's platform and
        /// token plus the old device token from Current, and returns the Code of the response. A
        /// null username throws at Trim.
        /// </summary>
        public async Task<string> RequestCodeAsync(string username, CancellationToken cancellationToken = default(CancellationToken))
        {
            Device d = await Device.GetCurrentAsync(cancellationToken).ConfigureAwait(continueOnCapturedContext: false);

            var session = Current;

            ApiRequest apiRequest = new ApiRequest("auth/requestCode")
            {
                Method = "PATCH",
                Parameters =
                {
                    { "name",  username.Trim() },
                    { "platform", d.Platform },
                    { "deviceToken", d.DeviceToken },
                    { "deviceTokenOld", session.DeviceTokenOld }
                }
            };

            var resultResponse = await ApiClient.RequestAsync<RequestCodeResponse>(apiRequest, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);

            return resultResponse.Code;
        }

        /// <summary>
        /// Sends the new and old device tokens only when both are non-empty, and returns the server
        /// message; otherwise it returns an empty string without making a request.
        /// </summary>
        public async Task<string> UpdateDeviceToken(CancellationToken cancellationToken = default(CancellationToken))
        {
            var session = Current;

            ApplicationLog.Track("UpdateDeviceToken from " + session.DeviceToken + " to " + session.DeviceTokenOld);

            if (!string.IsNullOrEmpty(session.DeviceToken) && !string.IsNullOrEmpty(session.DeviceTokenOld))
            {

                ApiRequest apiRequest = new ApiRequest("auth/updateDeviceToken")
                {
                    Method = "PATCH",
                    Parameters =
                    {
                        { "deviceToken", session.DeviceToken },
                        { "deviceTokenOld", session.DeviceTokenOld }
                    }
                };

                var resultResponse = await ApiClient.RequestAsync<MessageResponse>(apiRequest, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);

                return resultResponse.Message;
            }

            return string.Empty;

        }

        /// <summary>
        /// Posts the expense header with the DTO wrapped in an anonymous object whose single member
        /// is named cashExpensesRequestDto; the typed response is awaited and discarded.
        /// </summary>
        public async Task PostCashExpenseHeaderRequest(CashExpensesRequestDto cashExpensesRequestDto, CancellationToken cancellationToken = default(CancellationToken))
        {
            ApiRequest apiRequest = new ApiRequest("/cashExpenses")
            {
                Method = "POST",
                Body = new { cashExpensesRequestDto },
            };

            await ApiClient.RequestAsync<CashExpensesRequestDto>(apiRequest, cancellationToken);
        }

        /// <summary>
        /// Uploads the raw bytes of one line image, identifying the line by request id and line
        /// number passed as parameters.
        /// </summary>
        public async Task PostCashExpenseLineRequest(string id, int number, byte[] data, CancellationToken cancellationToken = default(CancellationToken))
        {
            ApiRequest apiRequest = new ApiRequest("/cashExpenses/lineImages")
            {
                Method = "POST",
                Parameters =
                {
                    { "cashExpenseRequestId", id},
                    { "number", number}
                }
            };

            await ApiClient.PostAsync(apiRequest, data, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Exchanges the user name and password, together with this device's token, for a login
        /// token, and returns null if the response is null. This method does not set Token, so
        /// storing the result is up to the caller.
        /// </summary>
        public async Task<string> LoginAsync(string username, string password)
        {
            Device d = await Device.GetCurrentAsync()
                .ConfigureAwait(continueOnCapturedContext: false);

            ApiRequest apiRequest = new ApiRequest("auth/createLoginToken")
            {
                Method = "PATCH",
                Parameters =
                {
                    { "name", username.Trim() },
                    { "password", password },
                    { "deviceToken", d.DeviceToken }
                },
            };

            var result = await ApiClient.RequestAsync<AuthenticationResult>(apiRequest).ConfigureAwait(continueOnCapturedContext: false);

            return result?.LoginToken;
        }

        /// <summary>
        /// Returns the cached version when present; otherwise it fetches the version and caches the
        /// result, so a null result triggers another request next time.
        /// </summary>
        public async Task<Version> GetVersionInfo()
        {
            ApplicationLog.Track("Session.GetVersionInfo");

            if (version != null)
                return await Task.FromResult(version);

            ApiRequest apiRequest = new ApiRequest("auth/version")
            {
                Method = "PATCH"
            };

            var result = await ApiClient.RequestAsync<Version>(apiRequest).ConfigureAwait(continueOnCapturedContext: false);

            version = result;

            return result;
        }

        /// <summary>
        /// Does nothing without a stored token. An ApiException is logged and ends the refresh,
        /// leaving the stored data as it was.
        /// </summary>
        public async Task RefreshProfileAsync()
        {
            ApplicationLog.Track("Session.RefreshProfileAsync");

            if (!IsValid)
                return;


            ApiRequest apiRequest = new ApiRequest("profile")
            {
                Method = "GET"
            };

            ProfileResponse profileResponse;
            try
            {
                profileResponse = await ApiClient.RequestAsync<ProfileResponse>(apiRequest).ConfigureAwait(continueOnCapturedContext: false);
            }
            catch (ApiException exception)
            {
                // Behandlung Loginfehler
                ApplicationLog.Track(exception.Message);
                return;
            }

            // A response without a profile clears the token, so IsValid turns false, but the lists
            // below are still replaced and the method carries on.
            if (profileResponse.Profile == null)
            {
                // Behandlung ungültiger Login
                Token = null;
            }

            // Missing lists become empty lists, so later lookups such as CurrentVehicle and
            // Vehicles can enumerate them.
            sessionData.Profile = profileResponse?.Profile;
            sessionData.Vehicles = profileResponse?.Vehicles ?? new List<Vehicle>();
            sessionData.FuelCards = profileResponse?.FuelCards ?? new List<FuelCard>();
            sessionData.ServiceFreigaben = profileResponse?.ServiceFreigaben ?? new List<ServiceFreigabe>();

            // Example: stored id 9, with vehicles 4 (status 2) and 6 (status 1). Id 9 is not
            // found, so it is cleared and the block below picks 6. With only vehicle 4 it would
            // pick 4, and with no vehicles the id stays null.
            if (sessionData.VehicleId != null && sessionData.Vehicles.All(v => v.Id != CurrentVehicleId))
            {
                // When the vehicle specified in session data is changed to one not covered
                // by the user, we'll switch to an active one or just any in the last step.
                sessionData.VehicleId = null;
            }

            // Sets sessionData directly, so unlike the CurrentVehicleId setter this neither saves
            // nor notifies here; both happen at the end of the method.
            if (sessionData.VehicleId == null)
            {
                // On the other hand, if the internal vehicle number is empty, we'll just switch
                // to a useful value, that'll be selected automatically.
                var activeVehicles = sessionData.Vehicles.Where(v => v.Status.Id == VehicleStatus.IdActive).ToList();
                if (activeVehicles.Any())
                {
                    // Use the first active one, if any exists.
                    sessionData.VehicleId = activeVehicles.First().Id;
                }
                else
                {
                    // Otherwise, get the first vehicle, if any exists
                    var vehicle = sessionData.Vehicles.FirstOrDefault();
                    if (vehicle != null)
                        sessionData.VehicleId = vehicle.Id;
                }
            }

            // filter restrict category/brand
            if (profileResponse.Profile != null)
            {
                // A profile without restrictions gives an empty collection, as in the constructor.
                this.RestrictCategoryBrands = profileResponse.Profile.RestrictCategoryBrands ?? new Dictionary<int, List<string>>();
                this.ActivatedFeatures = CastFeatures(profileResponse.Profile.Features);
            }

            // The sync time is stamped and everything is saved, then ProfileChanged is raised, on
            // every path that gets past the request.
            sessionData.LastProfileSync = DateTime.Now;
            sessionData.Save();

            OnProfileChanged();
        }

        /// <summary>
        /// For a real session the server is told to end the token, and an ApiException there is
        /// ignored. Locally the token, profile and lists are cleared, while the selected vehicle
        /// id, device tokens, IBAN, cash expense data and terms flags stay in the stored data.
        /// </summary>
        public async Task LogoutAsync()
        {
            // If our session is not a demo login, we'll want to invalidate
            // our token on the server.
            if (!IsDemo)
            {
                try
                {
                    ApiRequest apiRequest = new ApiRequest("/auth/logout")
                    {
                        Method = "PATCH"
                    };

                    // This will automatically throw an exception when the token is invalid
                    await ApiClient.SendAsync(apiRequest).ConfigureAwait(continueOnCapturedContext: false);
                }
                catch (ApiException)
                {
                    // Swallow exceptions in this specific case. After all, it really
                    // doesn't matter whether the token is valid, since we delete the credentials
                    // anyway.
                }
            }

            // Delete the login credentials
            Token = null;
            // Setting Token to null above already saved once; the Save below writes the cleared
            // lists and profile.
            sessionData.Vehicles = new List<Vehicle>();
            sessionData.FuelCards = new List<FuelCard>();
            sessionData.ServiceFreigaben = new List<ServiceFreigabe>();
            sessionData.Profile = null;
            sessionData.Save();
        }

        private void OnProfileChanged()
        {
            ProfileChanged?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Lazy sequence with the current vehicle first and the rest in stored order: ids 3, 5, 7
        /// with 5 selected yield 5, 3, 7. With no selection, or a selected id not in the list, all
        /// vehicles come in stored order.
        /// </summary>
        public IEnumerable<Vehicle> Vehicles
        {
            get
            {
                if (sessionData.Vehicles.Any() == false)
                {
                    yield break;
                }

                // Without a selected vehicle in the list there is no current one to put first.
                if (CurrentVehicle != null)
                    yield return CurrentVehicle;
                foreach (var vehicle in sessionData.Vehicles.Where(v => v.Id != CurrentVehicleId))
                {
                    yield return vehicle;
                }
            }
        }

        /// <summary>
        /// Converts names with Enum.TryParse, keeping those it accepts and dropping the rest; null
        /// input gives an empty list.
        /// </summary>
        private List<Feature> CastFeatures(List<string> features)
        {
            var result = new List<Feature>();
            if (features == null)
                return result;

            foreach (string s in features)
            {
                Feature f;
                if (Enum.TryParse<Feature>(s, out f))
                    result.Add(f);
            }

            return result;
        }
    }
}
