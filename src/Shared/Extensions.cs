/*
 * Holds static helpers: a ForEach over any sequence, a regex email check, and an HTML builder for
 * invoice-approval notices, with a shared completed Task. RenderServiceFreigaben reads the
 * ServiceFreigaben list of Session.Current and writes one ordered list per entry, in German or
 * English. For each entry it calls RenderService or Genitiv to name who must approve. Both helpers
 * pick the first true flag, ApproveByRALNEDOR then ApproveByLessor, and otherwise fall back to the
 * vehicle owner. An exception during rendering is reported to ApplicationLog, and the HTML built
 * up to that point is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using norsaFen.Shared.Runtime;

namespace norsaFen.Shared
{
	public static class Extensions
	{
		/// <summary>
		/// Ausführen einer Aktion für alle Elemente einer IEnumerable<T>
		/// </summary>
		/// <typeparam name="T">Typ</typeparam>
		/// <param name="items">Sammlung vom Typ T</param>
		/// <param name="method">auszuführende Methode</param>
		public static void ForEach<T>(this IEnumerable<T> items, Action<T> method)
		{
			// The sequence is enumerated eagerly, and method runs once per item in enumeration
			// order.
			foreach (T item in items) method(item);
		}

		/// <summary>
		/// Prüft, ob email eine gültige Email Adresse ist
		/// </summary>
		public static bool IsValidEmail(string email)
		{
			// check per regular expression a correct email
			Regex regex = new Regex(@"^(?!\.)(""([^""\r\\]|\\[""\r\\])*""|([-a-z0-9!#$%&'*+/=?^_`{|}~]|(?<!\.)\.)*)(?<!\.)@[a-z0-9][\w\.-]*[a-z0-9]\.[a-z][a-z\.]*[a-z]$", RegexOptions.IgnoreCase);
			// The pattern is compiled anew on each call, and a null email makes IsMatch throw
			// ArgumentNullException.
			return regex.IsMatch(email);
		}

		public static string RenderServiceFreigaben(string language)
		{
			// Stays empty when the session list is null or has no entries.
			string result = string.Empty;
			try
			{
				if ((Session.Current.ServiceFreigaben != null) && Session.Current.ServiceFreigaben.Any())
				{
					// Only the exact string "de" selects German, so "DE", null or any other value
					// gets English.
					result += language == "de" ? "<b>Wichtige Hinweise für die Rechnungsabwicklung</b>" :
						"<b>Important notice for invoices</b>";
					result += language == "de" ?
						@"<p>Um sich vorab über die gebuchten Services und weitere Hinweise zu informieren, nutzen Sie bitte zur Abwicklung ausschließlich das Online-Serviceportal:</p><p style='text-align:center;'><a class='big-anchor' href='http://www.approval-portal.example'>www.approval-portal.example</a></p>" :
						@"<p>Please use the following online service portal to get more information about the booked services and further instructions:</p><p style='text-align:center;'><a class='big-anchor' href='http://www.approval-portal.example'>www.approval-portal.example</a></p>";
					result += "<br/>";
					foreach (ServiceFreigabe serviceFreigabe in Session.Current.ServiceFreigaben)
					{
						// The plate number is shown only when there are several entries to tell
						// apart.
						if (Session.Current.ServiceFreigaben.Count > 1)
						{
							result += " <b>" + serviceFreigabe.PlateNumber + "</b>";
						}
						result += "<br/>";
						result += "<ol>";
						
						string label = language == "de" ? "<b>Wartung/Verschleiß:</b>" : "<b>Maintenance/Wear:</b>";
						// When RALNEDOR approves maintenance, the text names the net cost
						// threshold; otherwise approval is always required.
						if (serviceFreigabe.Maintenance.ApproveByRALNEDOR)
						{
							result += language == "de" ? 
								string.Format(@"<li>{0} Bei Kosten über {1} € netto ist grundsätzlich die Freigabe {2} einzuholen.</li>", label, serviceFreigabe.Maintenance.ExpenseThreshold, Genitiv(serviceFreigabe.Maintenance, language)) :
								string.Format(@"<li>{0} Approval by {1} if cost is over {2} € net.</li>", label, RenderService(serviceFreigabe.Maintenance, language), serviceFreigabe.Maintenance.ExpenseThreshold);
						}
						else
						{
							result += language == "de" ?
								@"<li>" + label + " Es ist grundsätzlich die Freigabe " + Genitiv(serviceFreigabe.Maintenance, language) + " einzuholen.</li>" :
								@"<li>" + label + " Approval by " + RenderService(serviceFreigabe.Maintenance, language) + ".</li>";
						}
						result += language == "de" ?
							"<li><b>Reifenersatz:</b> Freigabe Sommerbereifung durch " + RenderService(serviceFreigabe.SummerTires, language) + " / Freigabe Winterbereifung durch " + RenderService(serviceFreigabe.WinterTires, language) + "." :
							"<li><b>Tire replacement:</b> Approval for summer tires by " + RenderService(serviceFreigabe.SummerTires, language) + " / Approval for winter tires by " + RenderService(serviceFreigabe.WinterTires, language) + ".";
						if (serviceFreigabe.SummerTires.ApproveByLessor || serviceFreigabe.WinterTires.ApproveByLessor)
						{
							result += language == "de" ? "<br/>Wenn das Reifenkontingent erschöpft ist, Freigabe durch RALNEDOR." : "<br/>If the tire quota is exhausted, approval by RALNEDOR.";
						}
						result += "</li>";
						result += language == "de" ?
							@"<li><b>Unfall-Reparaturen:</b> Es ist grundsätzlich die Freigabe " + Genitiv(serviceFreigabe.DamageRepair, language) + " einzuholen.</li>" :
							@"<li><b>Accident repairs:</b> Approval by " + RenderService(serviceFreigabe.DamageRepair, language) + ".</li>";
						if (serviceFreigabe.UvvCheckIfNeeded)
						{
							result += language == "de" ?
								@"<li><b>UVV</b> Prüfung bei Fälligkeit durchführen.</li>" :
								@"<li>Perform accident prevention regulations <b>(UVV)</b> check when due.</li>";
						}
						if (serviceFreigabe.UvvOnInvoice)
						{
							result += language == "de" ?
								@"<li>Die Dokumentation der <b>UVV</b>-Prüfung muss auf der Rechnung erfolgen.</li>" :
								@"<li>The accident prevention regulations <b>(UVV)</b> check must be documented on the invoice.</li>";
						}
						if (serviceFreigabe.UvvProtocolAttachedToInvoice)
						{
							result += language == "de" ?
								@"<li>Die Kopie des <b>UVV</b>-Prüfprotokolls als Anlage zur Rechnung an RALNEDOR, das Original an den Fahrzeugnutzer.</li>" :
								@"<li>The copy of the <b>UVV</b> check protocol has to be attached to the invoice, the original check protocol must be handed out to the vehicle user.</li>";
						}
						result = result.Substring(0, result.Length - 5); // </li>
						result += "<br/><br/>";
						result += language == "de" ? "<b>Leistungsempfänger für Rechnungen:</b>" :"<b>Service recipient for invoices:</b>";
						result += string.Format("<br/>{0}</li>", serviceFreigabe.ServiceRecipient);
						result += "</ol>";
						result += "<br/>";
					}						
				}
			}
			catch (Exception exc)
			{
				// The exception is not rethrown, so callers may receive partial HTML, for example
				// a list that was opened but not closed.
				ApplicationLog.Report(exc); 
			}
			return result;
		}

		/// <summary>
		/// RALNEDOR takes precedence over the lessor, and the lessor over the vehicle owner.
		/// </summary>
		private static string RenderService(Service service, string language)
		{
			// The order of checks sets precedence: with both ApproveByRALNEDOR and ApproveByLessor
			// true, the result is "RALNEDOR".
			if (service.ApproveByRALNEDOR)
			{
				return "RALNEDOR";
			}
			else if (service.ApproveByLessor)
			{
				return language == "de" ? "Leasinggeber" : "lessor";
			}
			else
			{
				return language == "de" ? "Fahrzeughalters" : "vehicle owner";
			}
		}

		/// <summary>
		/// Uses the same precedence as RenderService. The German results carry a genitive article
		/// to follow "Freigabe", and English adds "the" except for RALNEDOR.
		/// </summary>
		private static string Genitiv(Service service, string language)
		{
			if (service.ApproveByRALNEDOR)
			{
				return language == "de" ? "der RALNEDOR" : "RALNEDOR";
			}
			else if (service.ApproveByLessor)
			{
				return language == "de" ? "des Leasinggebers" : "the lessor";
			}
			else
			{
				return language == "de" ? "des Fahrzeughalters" : "the vehicle owner";
			}
		}

		/// <summary>
		/// Task.FromResult(false) returns an already completed task, which can be shared by methods
		/// that must return a Task but have nothing to await.
		/// </summary>
		public static readonly Task CompletedTask = Task.FromResult(default(bool));

	}
}
