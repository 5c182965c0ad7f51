// Portal replacement (stubs/): the SNX agency pages, in the shapes src/SNX.cs reads. The pages of
// the booking flow are told apart by their body's data-view; every step posts forms[0] (or a form
// built from it) to /agency/flow with an _eventId.
using System.Globalization;
using System.Text;
using static Portal.Server;

namespace Portal;

public static class Snx
{
    public static Resp Serve(Req r)
    {
        if (r.Path == "/agency/login")
            return LoginPage(r);
        if (r.Path != "/agency/flow")
            return null;
        if (r.User == null)
            return Resp.Redirect("/agency/login");
        switch (r.Method == "GET" ? "" : r.F("_eventId"))
        {
            case "singlebooking": return View("singlebookinglist", "Einzelbuchung", SingleBooking(null));
            case "searchPnr": return View("singlebookinglist", "Einzelbuchung", SingleBooking(r.F("bl-pnr-number")));
            case "createInvoiceReport": return View("invoicereport", "Rechnungsbericht", InvoiceForm("Bitte wählen Sie einen Zeitraum."));
            case "searchInvoices": return Invoices(r);
            case "invoicedetails": return Details(r);
            case "viewPNR": return Pnr(r, r.F("confirmationCode"));
            default: return View("dashboard", "Dashboard", "<h1>Willkommen, " + E(r.User.user) + "</h1>");
        }
    }

    static Resp LoginPage(Req r)
    {
        if (r.Method == "POST")
        {
            var a = Login("SNX", x => x.user == r.F("agencyCode") && x.agentId == r.F("agencyId") && x.password == r.F("password"));
            return a == null ? Resp.Redirect("/agency/login?error=login.failed") : Open(a, Resp.Redirect("/agency/flow"));
        }
        return Resp.Html(Page("SunExpress Agentur", "<form name=\"loginForm\" method=\"post\" action=\"/agency/login\">\n" +
            "<input id=\"login-agency-code\" name=\"agencyCode\"><input id=\"login-agency-id\" name=\"agencyId\"><input id=\"login-password\" name=\"password\" type=\"password\">\n" +
            (r.Q("error") == "login.failed" ? "<p class=\"error\">Anmeldung fehlgeschlagen.</p>\n" : "") + "<button type=\"submit\">Anmelden</button>\n</form>", " data-view=\"login\""));
    }

    /// <summary>A flow page: forms[0] carries the flow key and the actionName/_eventId that scripts set.</summary>
    static Resp View(string view, string title, string content) =>
        Resp.Html(Page(title, "<form id=\"flowForm\" method=\"post\" action=\"/agency/flow\">\n<input type=\"hidden\" name=\"execution\" value=\"e1s1\">\n" +
            "<input type=\"hidden\" name=\"actionName\" value=\"\">\n<input type=\"hidden\" name=\"_eventId\" value=\"\">\n</form>\n" +
            "<script>function bookingList(){var f=document.forms[0];f.actionName.value='singleBooking';f._eventId.value='singlebooking';f.submit();}</script>\n" +
            content, $" data-view=\"{view}\""));

    static string SingleBooking(string pnr)
    {
        var sb = new StringBuilder("<form method=\"post\" action=\"/agency/flow\"><input type=\"hidden\" name=\"_eventId\" value=\"searchPnr\">\n" +
            "<input id=\"bl-pnr-number\" name=\"bl-pnr-number\"><button id=\"proceed\" type=\"submit\">Suchen</button></form>\n");
        var b = pnr == null ? null : Db.bookings.FirstOrDefault(x => x.system == "SNX" && x.pnr == pnr);
        if (b != null)
            sb.Append($"<form method=\"post\" action=\"/agency/flow\"><input type=\"hidden\" name=\"_eventId\" value=\"viewPNR\"><input type=\"hidden\" name=\"confirmationCode\" value=\"{b.pnr}\">" +
                $"<p>{b.pnr} {E(b.passengers[0].last)}</p><button id=\"viewPnr\" type=\"submit\">Anzeigen</button></form>\n");
        return sb.ToString();
    }

    static string InvoiceForm(string message) =>
        $"<div id=\"messages\">{E(message)}</div>\n<form id=\"search-form\" method=\"post\" action=\"/agency/flow\"><input type=\"hidden\" name=\"_eventId\" value=\"searchInvoices\">\n" +
        "<input id=\"ir-start-date\" name=\"startDate\"><input id=\"ir-end-date\" name=\"endDate\"><button type=\"submit\">Suchen</button></form>\n";

    /// <summary>The day's invoices: the sales, and a second one with reversals and later fees.</summary>
    static List<(string number, List<string[]> rows)> InvoicesOf(DateTime from, DateTime to)
    {
        var sales = new List<string[]>();
        var later = new List<string[]>();
        foreach (var b in Server.Bookings("SNX", from, to).Where(b => b.status == "confirmed"))
        {
            var segments = string.Join(" ; ", b.flights.Select(f => $"{f.date} {f.no}-Y {f.from}-{f.to}"));
            foreach (var p in b.passengers)
            {
                sales.Add(Row(b, p, p.fare, p.tax, p.surcharge, segments));
                if (b.variant == "reversed")
                    later.Add(Row(b, p, -p.fare, -p.tax, -p.surcharge, segments));
                if (p.fee != 0)
                    later.Add(Row(b, p, 0, 0, p.fee, segments));
            }
        }
        var list = new List<(string, List<string[]>)>();
        if (sales.Count > 0) list.Add(("4100" + from.ToString("MMdd"), sales));
        if (later.Count > 0) list.Add(("4200" + from.ToString("MMdd"), later));
        return list;
    }

    /// <summary>One report row: 24 cells, amounts in the German format, taxes split in two.</summary>
    static string[] Row(Booking b, Passenger p, decimal fare, decimal tax, decimal xpen, string segments)
    {
        string G(decimal d) => d.ToString("#,##0.00", CultureInfo.GetCultureInfo("de-DE"));
        var taxA = Math.Round(tax / 2, 2);
        var cells = new string[24];
        for (int i = 0; i < cells.Length; i++) cells[i] = "-";
        cells[1] = b.salesPoint; cells[4] = b.pnr; cells[6] = p.ticket; cells[7] = p.last + "/" + p.first;
        cells[9] = G(fare); cells[10] = G(taxA); cells[11] = G(tax - taxA); cells[12] = "0,00"; cells[13] = G(xpen);
        cells[15] = G(fare + tax + xpen); cells[23] = segments;
        return cells;
    }

    static Resp Invoices(Req r)
    {
        var invoices = InvoicesOf(Day(r.F("startDate")), Day(r.F("endDate")));
        if (invoices.Count == 0)
            return View("invoicereport", "Rechnungsbericht", InvoiceForm("Es wurde keine Rechnungen für die Agentur gefunden."));
        var sb = new StringBuilder("<div id=\"page-invoice-reporting-today-content\"><table><tbody>\n");
        foreach (var (number, rows) in invoices)
            sb.Append($"<tr><td>{number}</td><td>EUR</td><td><a id=\"invoicedetails\" href=\"#\" onclick=\"viewdetails('{number}','EUR','OP','{E(r.User.agentId)}');\">Details</a></td></tr>\n");
        return View("invoicereportsummary", "Rechnungen", sb.Append("</tbody></table></div>").ToString());
    }

    static Resp Details(Req r)
    {
        var rows = AllInvoices().FirstOrDefault(i => i.number == r.F("invoiceNum")).rows ?? new List<string[]>();
        var sb = new StringBuilder("<div id=\"page-invoice-reporting-report-content\"><table>\n");
        foreach (var row in rows)
            sb.Append("<tbody><tr>" + string.Concat(row.Select(c => "<td>" + E(c) + "</td>")) + "</tr></tbody>\n");
        return View("invoicereportdetails", "Rechnungsdetails", sb.Append("</table></div>").ToString());
    }

    static IEnumerable<(string number, List<string[]> rows)> AllInvoices() =>
        Db.bookings.Where(b => b.system == "SNX").Select(b => b.Day).Distinct().SelectMany(d => InvoicesOf(d, d));

    /// <summary>The booking's page: guests, the flights of the itinerary, and the sales information.</summary>
    static Resp Pnr(Req r, string pnr)
    {
        var b = Db.bookings.FirstOrDefault(x => x.system == "SNX" && x.pnr == pnr);
        if (b == null)
            return View("singlebookinglist", "Einzelbuchung", SingleBooking(null));
        var sb = new StringBuilder("<div id=\"page-single-booking-lists-pnr-content\">\n<h2>Passagierdetails</h2>\n<table id=\"guestTable\"><thead><tr><th>Nachname</th><th>Vorname</th><th>Anrede</th><th>Typ</th></tr></thead><tbody>\n");
        foreach (var p in b.passengers)
            sb.Append($"<tr><td>{E(p.last)}</td><td>{E(p.first)}</td><td>{(p.title == "MRS" ? "Frau" : "Herr")}</td><td>{(p.title == "INF" ? "Kleinkind" : p.title == "CHD" ? "Kind" : "Erwachsener")}</td></tr>\n");
        sb.Append("</tbody></table>\n<table id=\"odTable\"><tbody>\n");
        foreach (var f in b.flights)
        {
            var date = DateTime.ParseExact(f.date, "dd.MM.yyyy", null).ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
            sb.Append($"<tr class=\"flight\"><td>{f.no} Economy</td><td>{f.from}-Stadt</td><td>{f.to}-Stadt</td><td>-</td><td>-</td><td>-</td><td>-</td><td>-</td><td>-</td><td>{date}</td><td>{f.dep}</td><td>{f.arr}</td></tr>\n");
        }
        sb.Append($"</tbody></table>\n<div><h3>Verkaufsinformation</h3><p>Kontakt: {E(b.agency)}\nTelefon: {E(b.phone)}\nE-Mail: {E(b.email)}\nVerkaufsstelle: {E(b.salesPoint)}</p></div>\n</div>");
        return View("single-booking-lists-pnr", "Buchung " + b.pnr, sb.ToString());
    }
}
