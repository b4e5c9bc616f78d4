// Stand-in for the fleet portal's web API (the /api/mobile routes the app calls, served from data.json).
using System.Collections.Concurrent;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Backend;

/// <summary>A login of the data file and what the profile route answers for it.</summary>
public sealed class User
{
	public string Name { get; set; }
	public string Password { get; set; }
	public JsonObject Profile { get; set; }
	public List<JsonObject> Vehicles { get; set; } = new();
	public JsonArray FuelCards { get; set; } = new();
	public JsonArray ServiceFreigaben { get; set; } = new();
	internal string Code, DeviceToken;

	public bool Owns(long vehicleId) => Vehicles.Any(v => v["id"]?.GetValue<long>() == vehicleId);
}

/// <summary>A timeline entry; EventType is a TimelineEventType member name.</summary>
public sealed record TimelineEvent(long EventId, string EventType, int VehicleId, int? DriverId, JsonObject Partner,
	DateTime EventTime, string Text, string Title, string Subtitle, string Description);

public sealed class DataFile
{
	public JsonObject Version { get; set; }
	public List<User> Users { get; set; } = new();
	public List<TimelineEvent> Events { get; set; } = new();
}

/// <summary>A posted cash expense claim and its receipt images by line number.</summary>
public sealed class CashExpenseClaim
{
	public string UserName { get; init; }
	public JsonObject Dto { get; set; }
	public ConcurrentDictionary<int, byte[]> LineImages { get; } = new();
}

/// <summary>
/// Starts the stand-in in-process. State (tokens, claims) is static and belongs to the last started
/// server; Start clears it.
/// </summary>
public static class BackendServer
{
	static readonly string[] Kinds = { "Fuel", "LifetimeEvent", "ServiceRequest", "ServiceCheck" };
	static readonly ConcurrentDictionary<string, User> tokens = new();
	static readonly ConcurrentDictionary<Guid, CashExpenseClaim> claims = new();
	static DataFile data;

	/// <summary>Valid login tokens and the user name each selects.</summary>
	public static IReadOnlyDictionary<string, string> Tokens => tokens.ToDictionary(t => t.Key, t => t.Value.Name);

	/// <summary>Posted cash expense claims by their id.</summary>
	public static IReadOnlyDictionary<Guid, CashExpenseClaim> Claims => claims;

	public static WebApplication Start(string url, string dataFile = null)
	{
		var json = new JsonSerializerOptions(JsonSerializerDefaults.Web) { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		data = JsonSerializer.Deserialize<DataFile>(File.ReadAllText(dataFile ?? Path.Combine(AppContext.BaseDirectory, "data.json")), json);
		var bad = data.Events.FirstOrDefault(e => !Kinds.Contains(e.EventType) || data.Events.Count(o => o.EventId == e.EventId) > 1);
		if (bad != null)
			throw new InvalidDataException($"Event {bad.EventId}: unknown type or id used twice");
		tokens.Clear();
		claims.Clear();

		var builder = WebApplication.CreateSlimBuilder();
		builder.WebHost.UseUrls(url);
		builder.Logging.SetMinimumLevel(LogLevel.Warning);
		builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.Encoder = json.Encoder);
		var app = builder.Build();
		var api = app.MapGroup("/api/mobile");

		api.MapPatch("auth/createLoginToken", (HttpRequest r) =>
		{
			var user = Find(Query(r, "name"));
			var password = Query(r, "password");
			if (user == null || string.IsNullOrEmpty(password) || (password != user.Password && password != user.Code))
				return Error(401, "Benutzername oder Passwort ist falsch.");
			user.Code = null;
			user.DeviceToken = Query(r, "deviceToken") ?? user.DeviceToken;
			var token = Guid.NewGuid().ToString();
			tokens[token] = user;
			return Results.Json(new { isAuthenticated = true, loginToken = token });
		});

		// The code is valid once, in place of the password.
		api.MapPatch("auth/requestCode", (HttpRequest r) =>
		{
			var user = Find(Query(r, "name"));
			if (user == null)
				return Error(404, "Der Benutzername ist nicht bekannt.");
			user.Code = Random.Shared.Next(100000, 1000000).ToString();
			user.DeviceToken = Query(r, "deviceToken") ?? user.DeviceToken;
			return Results.Json(new { code = user.Code });
		});

		api.MapPatch("auth/updateDeviceToken", (HttpRequest r) =>
		{
			string newToken = Query(r, "deviceToken"), oldToken = Query(r, "deviceTokenOld"), login = LoginUser(r)?.Name;
			var hits = data.Users.Where(u => u.Name == login || (oldToken != null && u.DeviceToken == oldToken)).ToList();
			if (string.IsNullOrEmpty(newToken) || hits.Count == 0)
				return Error(404, "Das Gerät ist nicht bekannt.");
			hits.ForEach(u => u.DeviceToken = newToken);
			return Results.Json(new { message = "Das Gerät wurde aktualisiert." });
		});

		api.MapPatch("auth/version", () => Results.Json(data.Version));

		api.MapPatch("auth/logout", (HttpRequest r) =>
			tokens.TryRemove(Token(r), out _) ? Results.Json(new { message = "Sie wurden abgemeldet." }) : NotLoggedIn());

		api.MapGet("profile", (HttpRequest r) => LoginUser(r) is { } u
			? Results.Json(new { profile = u.Profile, vehicles = u.Vehicles, fuelCards = u.FuelCards, serviceFreigaben = u.ServiceFreigaben })
			: NotLoggedIn());

		api.MapGet("timeline/fuelEvents", (HttpRequest r) => Timeline(r, "Fuel", "lastFuelEventId"));
		api.MapGet("timeline/lifetimeEvents", (HttpRequest r) => Timeline(r, "LifetimeEvent", null));
		api.MapGet("timeline/serviceRequests", (HttpRequest r) => Timeline(r, "ServiceRequest", "lastId"));
		api.MapGet("timeline/serviceChecks", (HttpRequest r) => Timeline(r, "ServiceCheck", "lastId"));

		// Posting the same claim id again replaces the claim but keeps its images.
		api.MapPost("cashExpenses", async (HttpRequest r) =>
		{
			var user = LoginUser(r);
			if (user == null)
				return NotLoggedIn();
			JsonNode body = null;
			try { body = await JsonNode.ParseAsync(r.Body); } catch (JsonException) { }
			if (body?["cashExpensesRequestDto"] is not JsonObject dto || !Guid.TryParse(dto["id"]?.ToString(), out var id) || id == Guid.Empty)
				return Error(400, "Die Auslagenerstattung ist unvollständig.");
			if (!long.TryParse(dto["vehicleId"]?.ToString(), out var vehicleId) || !user.Owns(vehicleId))
				return Error(403, "Das Fahrzeug gehört nicht zu Ihrem Zugang.");
			if (claims.TryGetValue(id, out var old) && old.UserName != user.Name)
				return Error(403, "Die Auslagenerstattung gehört nicht zu Ihrem Zugang.");
			body.AsObject().Remove("cashExpensesRequestDto");
			claims.AddOrUpdate(id, _ => new CashExpenseClaim { UserName = user.Name, Dto = dto }, (_, c) => { c.Dto = dto; return c; });
			return Results.Json(dto);
		});

		api.MapPost("cashExpenses/lineImages", async (HttpRequest r) =>
		{
			var user = LoginUser(r);
			if (user == null)
				return NotLoggedIn();
			if (!Guid.TryParse(Query(r, "cashExpenseRequestId"), out var id) || !claims.TryGetValue(id, out var claim) || claim.UserName != user.Name)
				return Error(404, "Die Auslagenerstattung ist nicht bekannt.");
			var number = Query(r, "number");
			if (claim.Dto["lines"] is not JsonArray lines || !lines.Any(l => l?["number"]?.ToString() == number))
				return Error(404, $"Die Position {number} ist nicht bekannt.");
			using var buffer = new MemoryStream();
			await r.Body.CopyToAsync(buffer);
			if (buffer.Length == 0)
				return Error(400, "Das Bild ist leer.");
			claim.LineImages[int.Parse(number)] = buffer.ToArray();
			return Results.Json(new { message = "Der Beleg wurde gespeichert." });
		});

		app.StartAsync().GetAwaiter().GetResult();
		return app;
	}

	/// <summary>
	/// Events of one kind for a vehicle of the logged-in user with an id above the last one, by id.
	/// Fuel events need the given driver; lifetime events are those without a driver or of it.
	/// </summary>
	static IResult Timeline(HttpRequest r, string kind, string lastKey)
	{
		var user = LoginUser(r);
		if (user == null)
			return NotLoggedIn();
		if (!long.TryParse(Query(r, "vehicleId"), out var vehicleId) || !data.Users.Any(u => u.Owns(vehicleId)))
			return Error(404, "Das Fahrzeug ist nicht bekannt.");
		if (!user.Owns(vehicleId))
			return Error(403, "Das Fahrzeug gehört nicht zu Ihrem Zugang.");
		long.TryParse(lastKey == null ? null : Query(r, lastKey), out var lastId);
		long? driverId = long.TryParse(Query(r, "driverId"), out var d) ? d : null;
		return Results.Json(data.Events
			.Where(e => e.EventType == kind && e.VehicleId == vehicleId && e.EventId > lastId)
			.Where(e => driverId == null || e.DriverId == driverId || (kind == "LifetimeEvent" && e.DriverId == null))
			.OrderBy(e => e.EventId));
	}

	static User Find(string name) => data.Users.FirstOrDefault(u => string.Equals(u.Name, name?.Trim(), StringComparison.OrdinalIgnoreCase));

	static string Query(HttpRequest r, string key) => r.Query[key];

	static string Token(HttpRequest r) => (string)r.Headers["Login-Token"] ?? "";

	static User LoginUser(HttpRequest r) => tokens.TryGetValue(Token(r), out var user) ? user : null;

	static IResult Error(int status, string message) => Results.Json(new { message }, statusCode: status);

	static IResult NotLoggedIn() => Error(401, "Bitte melden Sie sich erneut an.");
}
