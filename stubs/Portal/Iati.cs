// Portal replacement (stubs/): the IATI agent pages, in the shapes src/iati.cs reads.
using System.Text;
using static Portal.Server;

namespace Portal;

public static class Iati
{
    public static Resp Serve(Req r)
    {
        if (r.Path == "/agent/main")
            return Main(r);
        if (r.User == null)
            return r.Path.StartsWith("/agent/") ? Resp.Redirect("/agent/main") : null;
        switch (r.Path)
        {
            case "/agent/orders/finalized":
                return Orders(r);
            case "/agent/order/detail/approved":
                return Detail(r);
        }
        return null;
    }

    static string Header(Account a) =>
        $"<div id=\"header\"><div class=\"logo\">IATI Agent</div><div class=\"agentId\">Agentur ID: {E(a.agentId)}</div></div>\n";

    static string LoginForm(string message) =>
        (message == "" ? "" : $"<div id=\"animation\">{E(message)}</div>\n") +
        "<form method=\"post\" action=\"/agent/main\">\n<input id=\"username\" name=\"username\" type=\"text\">\n" +
        "<input id=\"password\" name=\"password\" type=\"password\">\n<button id=\"loginBtn\" type=\"submit\">Anmelden</button>\n</form>";

    static Resp Main(Req r)
    {
        if (r.Method == "POST")
        {
            var a = Login("IATI", x => x.user == r.F("username") && x.password == r.F("password"));
            return a == null ? Resp.Html(Page("IATI Agent", LoginForm("Benutzername oder Passwort ist falsch."))) : Open(a, Resp.Redirect("/agent/main"));
        }
        return Resp.Html(Page("IATI Agent", r.User == null ? LoginForm("") : Header(r.User) + "<h1>Willkommen</h1>"));
    }

    /// <summary>The finalized orders: the filter form, and with a date range asked, the rows of class searching.</summary>
    static Resp Orders(Req r)
    {
        var sb = new StringBuilder(Header(r.User) + "<div id=\"innerContent\">\n");
        var from = Day(r.Q("fromDate"));
        var orders = from == DateTime.MinValue ? new List<Booking>() :
            Server.Bookings("IATI", from, Day(r.Q("toDate"))).Where(b => r.Q("status") != "2" || b.status == "confirmed").ToList();
        var salesPoint = Db.bookings.FirstOrDefault(b => b.system == "IATI")?.salesPoint;
        sb.Append($"<div class=\"half aheader\"><span>Verkaufsstelle</span><span>{E(salesPoint)}</span></div>\n");
        sb.Append("<form method=\"get\" action=\"/agent/orders/finalized\">\n<input id=\"fromDateText\" name=\"fromDate\" type=\"text\">\n<input id=\"toDateText\" name=\"toDate\" type=\"text\">\n" +
            "<select id=\"selStatus\" name=\"status\"><option value=\"1\" selected>Alle</option><option value=\"2\">Gebucht</option><option value=\"3\">Storniert</option></select>\n" +
            "<button id=\"btnShow\" type=\"submit\">Anzeigen</button>\n</form>\n<table><tbody>\n");
        foreach (var b in orders)
        {
            var p = b.passengers[0];
            sb.Append($"<tr class=\"searching\" onclick=\"openOrder({b.id})\"><td>{b.id}</td><td>{b.date}</td><td>{E(p.last)}</td><td>{E(p.first)}</td><td>{b.passengers.Count}</td>" +
                $"<td>{b.flights[0].from}</td><td>{b.flights[0].to}</td><td>{b.flights[0].date}</td><td>EUR</td><td>{Amount(b.passengers.Sum(x => x.total))}</td><td>{b.pnr}</td></tr>\n");
        }
        sb.Append("</tbody></table>\n</div>");
        return Resp.Html(Page("Abgeschlossene Buchungen", sb.ToString()));
    }

    /// <summary>One order: the flight, passenger (with or without a HES Code column) and contact tables.</summary>
    static Resp Detail(Req r)
    {
        var b = Db.bookings.FirstOrDefault(x => x.system == "IATI" && x.id.ToString() == r.Q("id"));
        if (b == null)
            return null;
        var hes = b.variant == "hes";
        var sb = new StringBuilder(Header(r.User));
        sb.Append("<table><tbody>\n<tr class=\"formtitle\"><td>#</td><td>Flug</td><td>Fluggesellschaft</td><td>Von</td><td>Nach</td><td>Klasse</td><td>Abflug</td><td>Ankunft</td></tr>\n");
        int n = 0;
        foreach (var f in b.flights)
            sb.Append($"<tr><td>{++n}</td><td>{f.no}</td><td>IATI Air</td><td>{f.from} Airport ({f.from})</td><td>{f.to} Airport ({f.to})</td><td>Y</td><td>{f.date} - {f.dep}</td><td>{f.date} - {f.arr}</td></tr>\n");
        sb.Append("</tbody></table>\n<table><tbody>\n<tr class=\"formtitle\"><td>Passagier</td><td>Anrede</td><td>Vorname</td><td>Nachname</td><td>Geburtsdatum</td>" +
            (hes ? "<td>HES Code</td>" : "") + "<td>Ticketnummer</td><td>Gepäck</td><td>Sitz</td><td>Tarif</td><td>Steuer</td><td>Gebühr</td><td>Service</td><td>Zuschlag</td></tr>\n");
        foreach (var p in b.passengers)
        {
            var type = p.title == "INF" ? "Kleinkind" : p.title == "CHD" ? "Kind" : "Erwachsener";
            sb.Append($"<tr><td>{type}</td><td>{(p.title == "MRS" ? "Frau" : "Herr")}</td><td>{E(p.first)}</td><td>{E(p.last)}</td><td>01.01.1980</td>" +
                (hes ? "<td>HES-1234</td>" : "") + $"<td>{p.ticket}</td><td>20kg</td><td>-</td><td>{Amount(p.fare)}</td><td>{Amount(p.tax)}</td><td>0.00</td><td>0.00</td><td>{Amount(p.surcharge)}</td></tr>\n");
        }
        sb.Append($"</tbody></table>\n<table><tbody>\n<tr class=\"formtitle\"><td>E-Mail</td><td>Telefon</td></tr>\n<tr><td>{E(b.email)}</td><td>{E(b.phone)}</td></tr>\n</tbody></table>");
        return Resp.Html(Page("Buchung " + b.pnr, sb.ToString()));
    }
}
