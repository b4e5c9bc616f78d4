using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Backend;
using norsaFen.Shared;
using norsaFen.Shared.Api;
using norsaFen.Shared.Data;
using norsaFen.Shared.PhoneNumber;
using norsaFen.Shared.Runtime;
using norsaFen.Shared.Runtime.Dtos;
using Xunit;
using Extensions = norsaFen.Shared.Extensions;
using TimelineEvent = norsaFen.Shared.Data.TimelineEvent;

namespace norsaFen.Tests
{
	/// <summary>
	/// The session's jobs against the web API stand-in.
	/// </summary>
	public class ApiTests
	{
		[Fact]
		public async Task Login_GoodPasswordGivesToken_WrongOneTheServersMessage()
		{
			// Only ResetAsync, not LoginAsync, because the test needs a session without a token to
			// see what LoginAsync itself returns.
			await AppFixture.ResetAsync();
			var token = await Session.Current.LoginAsync(" mmuster ", "geheim1");
			Assert.Equal("mmuster", BackendServer.Tokens[token]);

			// A wrong password surfaces as ApiException carrying the server's own text, the same
			// text the login screen later shows as a toast.
			var e = await Assert.ThrowsAsync<ApiException>(() => Session.Current.LoginAsync("mmuster", "falsch"));
			Assert.Equal("Benutzername oder Passwort ist falsch.", e.Message);
		}

		[Fact]
		public async Task RefreshProfile_FillsTheSessionAndPicksTheFirstActiveVehicle()
		{
			await AppFixture.LoginAsync();
			var session = Session.Current;
			Assert.Equal("Max Mustermann", session.Profile.Name);
			// Ids are sorted before comparing, so the check does not depend on the order in which
			// the profile lists its vehicles.
			Assert.Equal(new long[] { 4711, 4712, 4713 }, session.Vehicles.Select(v => v.Id).OrderBy(i => i));
			Assert.Equal(2, session.FuelCards.Count);
			Assert.Equal(2, session.ServiceFreigaben.Count);
			// 4712 becomes current rather than the lowest id, 4711, which is the
			// first-active-vehicle rule applied to the sample profile.
			Assert.Equal(4712, session.CurrentVehicleId);
			Assert.Equal("HH-MM 4712, VW Passat Variant", session.CurrentVehicle.GetLabel());
			// The profile restricts the tyre category to a single brand; PartnerQuery and the
			// brand preferences later keep to this restriction.
			Assert.Equal(new[] { "Continental" }, session.RestrictCategoryBrands[Category.IdTires]);

			// A stored choice is kept; one the profile no longer holds is replaced by the first active vehicle.
			session.CurrentVehicleId = 4713;
			// A refresh with 4713 chosen leaves it in place, because the refreshed profile still
			// holds 4713.
			await session.RefreshProfileAsync();
			Assert.Equal(4713, session.CurrentVehicleId);
			// 9999 is not one of the profile's vehicles, so the next refresh replaces it with
			// 4712.
			session.CurrentVehicleId = 9999;
			await session.RefreshProfileAsync();
			Assert.Equal(4712, session.CurrentVehicleId);

			// The stored session brings it all back on the next start.
			var restored = new Session(SessionData.RestoreSessionDataFromFile());
			// The Session is rebuilt from the file the refreshes wrote, so a valid session with
			// 4712 shows the fallback choice was persisted and not only held in memory.
			Assert.True(restored.IsValid);
			Assert.Equal(4712, restored.CurrentVehicle.Id);
		}

		[Fact]
		public async Task TimelineSync_StoresTheVehiclesEventsAndASecondRunOnlyNewerOnes()
		{
			await AppFixture.LoginAsync();
			// The background refresh is what fills timeline_events here; afterwards every stored
			// event belongs to the current vehicle 4712.
			await RefreshProfile.ExecuteInBackgroundAsync();
			var events = await Database.MainDb.Table<TimelineEvent>().ToListAsync();
			Assert.All(events, e => Assert.Equal(4712, e.VehicleId));
			// The same eleven events appear as eleven rows on the my-vehicle screen in
			// MyVehicleTests.
			Assert.Equal(new long[] { 1001, 1002, 1003, 1010, 1011, 1012, 1014, 1020, 1021, 1030, 1031 }, events.Select(e => e.Id).OrderBy(i => i));
			Assert.Equal(TimelineEventType.Fuel, events.Single(e => e.Id == 1010).EventType);
			Assert.Equal(TimelineEventType.ServiceCheck, events.Single(e => e.Id == 1030).EventType);

			// Two syncs started at once: the second waits for the first, nothing is stored twice.
			EventSync Sync() => new EventSync(Session.Current.ApiClient, Database.MainDb) { DriverId = Session.Current.Profile.DriverId.Value, VehicleId = 4712 };
			await Task.WhenAll(Sync().StartSync(), Sync().StartSync());
			Assert.Equal(events.Count, await Database.MainDb.Table<TimelineEvent>().CountAsync());
		}

		[Fact]
		public async Task CashExpense_ClaimAndReceiptImageReachTheServer()
		{
			await AppFixture.LoginAsync();
			var id = Guid.NewGuid();
			var line = new CashExpenseLineRequestDto { CashExpenseRequestId = id, Number = 1, Amount = 12.5m, Milage = 20100, Reason = "Waschanlage", Timestamp = DateTime.Now };
			// The claim header goes first, carrying its one line inline; the image is then posted
			// against the claim id and line number 1.
			await Session.Current.PostCashExpenseHeaderRequest(new CashExpensesRequestDto { Id = id, ClientId = 285, VehicleId = 4712, Iban = "DE02120300000000202051", AmountTotal = 12.5m, Lines = new List<CashExpenseLineRequestDto> { line } });
			await Session.Current.PostCashExpenseLineRequest(id.ToString(), 1, new byte[] { 1, 2, 3 });

			Assert.Equal(3, BackendServer.Claims[id].LineImages[1].Length);
			// An image for a claim id the server has never seen is refused with ApiException, so
			// the header must be posted before its images.
			await Assert.ThrowsAsync<ApiException>(() => Session.Current.PostCashExpenseLineRequest(Guid.NewGuid().ToString(), 1, new byte[] { 1 }));
		}

		[Fact]
		public async Task Logout_EndsTheTokenAtTheServerAndClearsTheSession()
		{
			await AppFixture.LoginAsync();
			var token = Session.Current.Token;
			await Session.Current.LogoutAsync();

			Assert.False(BackendServer.Tokens.ContainsKey(token));
			Assert.False(Session.Current.IsValid);
			Assert.Null(Session.Current.Token);
			Assert.Empty(Session.Current.Vehicles);
		}

		[Fact]
		public async Task ServiceApprovalNotes_NameApproverAndThresholdPerVehicle()
		{
			await AppFixture.LoginAsync();
			// Both renders read the approval notes of the current session and differ only in the
			// language passed.
			var de = Extensions.RenderServiceFreigaben("de");
			var en = Extensions.RenderServiceFreigaben("en");

			Assert.Contains("<b>HH-MM 4712</b>", de);
			Assert.Contains("Bei Kosten über 500 € netto ist grundsätzlich die Freigabe der RALNEDOR einzuholen.", de);
			Assert.Contains("Es ist grundsätzlich die Freigabe des Leasinggebers einzuholen.", de);
			Assert.Contains("Wenn das Reifenkontingent erschöpft ist, Freigabe durch RALNEDOR.", de);
			Assert.Contains("Approval by RALNEDOR if cost is over 500 € net.", en);
			Assert.Contains("<b>Accident repairs:</b> Approval by vehicle owner.", en);

			// One vehicle gets no plate heading.
			await AppFixture.LoginAsync("kfahrer", "geheim2");
			Assert.DoesNotContain("<b>B-KF 512</b>", Extensions.RenderServiceFreigaben("de"));
		}

		[Fact]
		public void PhoneNumberQuestion_FormatsTheNumberAndAddsTheCostNote()
		{
			// A tel: link with a hyphen becomes grouped digits inside a German question, and this
			// number gets a per-minute cost note.
			var de = Formatter.Do("tel:01805-123456", "de");
			Assert.Equal("0180 / 51 23 456 anrufen?", de.Question);
			Assert.StartsWith("0,14 €/Min.", de.CostInfo);

			// The +49 prefix becomes a national leading 0; this number carries no cost note, so
			// CostInfo is an empty string rather than null.
			var en = Formatter.Do("+49 40 5559100", "en");
			Assert.Equal("Call 040 / 55591 00?", en.Question);
			Assert.Equal(string.Empty, en.CostInfo);
		}
	}
}
