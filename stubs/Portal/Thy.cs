// Portal replacement (stubs/): the THY (QuickRes) and THY KolayBilet pages (login and home as in
// Agency.cs), their ticket lists and the ticket texts in the layouts src/THY_Parse.cs reads: colon
// labels, dashed sections, CPN lines, fare and tax lines and "SURNAME/FIRST TITLE" names.
using System.Globalization;
using System.Text;
using System.Text.Json;
using static Portal.Server;

namespace Portal;

public static class Thy
{
    const string Rule = "-------------------------------";

    public static Resp Serve(Req r, string system)
    {
        if (r.Path == "/login" || r.User == null)
            return Agency.Serve(r, system);
        var kb = system == "THYKB";
        var ticket = Tickets(system).FirstOrDefault(t => t.p.ticket == r.Q("no"));
        switch (r.Path)
        {
            case "/bookings":
                var day = Day(r.Q("date"));
                var sb = new StringBuilder("<table><tbody>\n");
                foreach (var (b, p) in Tickets(system).Where(t => t.b.Day == day))
                    sb.Append($"<tr><td><a class=\"booking\" data-pnr=\"{b.pnr}\" href=\"/{(kb ? "booking" : "quickres")}?no={p.ticket}\">{p.ticket}</a></td><td>{b.pnr}</td><td>{E(p.last)}/{E(p.first)}</td></tr>\n");
                return Resp.Html(Page("Biletler", sb.Append("</tbody></table>").ToString()));
            case "/quickres" when !kb && ticket.b != null:
                return new Resp { ContentType = "application/json", Body = JsonSerializer.Serialize(new { apiResponse = new { logLines = Electronic(ticket.b, ticket.p) } }) };
            case "/booking" when kb && ticket.b != null:
                return Resp.Html(Page("Bilet " + ticket.p.ticket, TicketPage(ticket.b, ticket.p)));
            case "/receipt" when kb && ticket.b != null:
                return Resp.Html("<pre>" + E(Receipt(ticket.b, ticket.p)) + "</pre>");
        }
        return Agency.Serve(r, system);
    }

    static IEnumerable<(Booking b, Passenger p)> Tickets(string system) =>
        Db.bookings.Where(b => b.system == system).SelectMany(b => b.passengers.Select(p => (b, p)));

    /// <summary>"SURNAME/FIRST TITLE": children are MSTR, infants MISS with the INF marker.</summary>
    static string PaxName(Passenger p) => p.last + "/" + p.first + " " + (p.title == "CHD" ? "MSTR" : p.title == "INF" ? "MISS INF" : p.title);

    /// <summary>The issuing office as country/NAME; the data's sales point reads "DE / NAME".</summary>
    static string IssuedBy(Booking b) => b.salesPoint.Replace(" / ", "/");

    static DateTime D(string ddMMyyyy) => DateTime.ParseExact(ddMMyyyy, "dd.MM.yyyy", CultureInfo.InvariantCulture);

    /// <summary>QuickRes' ELECTRONIC TICKET DISPLAY.</summary>
    static string Electronic(Booking b, Passenger p)
    {
        var taxA = Math.Round(p.tax / 2, 2);
        var sb = new StringBuilder($"ELECTRONIC TICKET DISPLAY\n{Rule}\nTICKET NUMBERS: {p.ticket}/{p.ticket[..^1]}9\nPAX NAME: {PaxName(p)}\nPNR REFERENCE: {b.pnr}/1A\n" +
            $"ISSUED ON: {b.Day.ToString("ddMMMyy", CultureInfo.InvariantCulture).ToUpperInvariant()} ISTANBUL\nISSUED BY: {IssuedBy(b)}\nE-MAIL ADDRESS: {b.email?.ToUpperInvariant()}/EN\n{Rule}\n" +
            "CPN FLIGHT CLASS DATE STATUS FROM TO TIME\n");
        int n = 0;
        foreach (var f in b.flights)
            sb.Append($"{++n} {f.no} Y {D(f.date):yyyyMMdd} OK {f.from} {f.to} {f.dep.Replace(":", "")}-{f.arr.Replace(":", "")}\n");
        sb.Append($"{Rule}\nBASE FARE: EUR {Amount(p.fare)}\nTAXES: EUR {Amount(taxA)} EUR {Amount(p.tax - taxA)}\nTOTAL AMOUNT: EUR {Amount(p.fare + p.tax)}\nPURGE DATE: 31DEC27\n");
        return sb.ToString();
    }

    /// <summary>KolayBilet's ITINERARY RECEIPT UPDATED: flights with the departure time only, one TAXES line per tax, the second with its currency.</summary>
    static string Receipt(Booking b, Passenger p)
    {
        var taxA = Math.Round(p.tax / 2, 2);
        var sb = new StringBuilder($"ITINERARY RECEIPT UPDATED\n{Rule}\nPAX NAME: {PaxName(p)}\nTICKET NUMBERS: {p.ticket}\nPNR REFERENCE: {b.pnr}\n" +
            $"ISSUED ON: {b.Day:yyyyMMdd} ISTANBUL\nISSUED BY: {IssuedBy(b)}\nYOLCU MAILI: {b.email}\n{Rule}\nCPN FROM TO FLIGHT TIME STATUS DATE\n");
        int n = 0;
        foreach (var f in b.flights)
            sb.Append($"{++n} {f.from} {f.to} {f.no.Replace(" ", "")} {f.dep} OK {D(f.date).ToString("ddMMMyy", CultureInfo.InvariantCulture).ToUpperInvariant()}\n");
        sb.Append($"{Rule}\nBASE FARE: TRY {Amount(p.fare)}\nTAXES YQ: {Amount(taxA)}\nTAXES VQ: TRY {Amount(p.tax - taxA)}\nTOTAL AMOUNT: TRY {Amount(p.fare + p.tax)}\nFORM OF PAYMENT: CASH\n");
        return sb.ToString();
    }

    /// <summary>A KolayBilet ticket page: the flight table with both times, and the link to the receipt.</summary>
    static string TicketPage(Booking b, Passenger p)
    {
        var sb = new StringBuilder("<table><thead><tr><th>Uçuş</th><th>Tarih</th><th>Kalkış</th><th>Varış</th></tr></thead><tbody>\n");
        foreach (var f in b.flights)
            sb.Append($"<tr><td>{f.no.Replace(" ", "")}</td><td>{f.date}</td><td>{f.from} {f.dep}</td><td>{f.to} {f.arr}</td></tr>\n");
        return sb.Append($"</tbody></table>\n<a id=\"receipt\" href=\"/receipt?no={p.ticket}\">Makbuz</a>").ToString();
    }
}
