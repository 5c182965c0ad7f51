// Portal replacement (stubs/): the GTS, CRN and ATR agency pages, in the shapes that
// src/AgencyPortal.cs reads (the same for the three); THY and THYKB share the login and home.
using System.Text;
using static Portal.Server;

namespace Portal;

public static class Agency
{
    public static Resp Serve(Req r, string system)
    {
        if (r.Path == "/login")
        {
            if (r.Method == "POST")
            {
                var a = Login(system, x => x.user == r.F("username") && x.password == r.F("password") && x.agentId == r.F("agentId"));
                return a == null ? Resp.Redirect("/login?login=failed") : Open(a, Resp.Redirect("/home"));
            }
            return Resp.Html(Page(system + " Agency", "<form method=\"post\" action=\"/login\">\n<input id=\"username\" name=\"username\">\n<input id=\"password\" name=\"password\" type=\"password\">\n" +
                "<input id=\"agentId\" name=\"agentId\">\n<button id=\"loginBtn\" type=\"submit\">Login</button>\n</form>"));
        }
        if (r.User == null)
            return Resp.Redirect("/login");
        switch (r.Path)
        {
            case "/home":
                return Resp.Html(Page(system, "<h1>" + E(r.User.user) + "</h1>"));
            case "/bookings":
                var sb = new StringBuilder("<table><tbody>\n");
                foreach (var b in Server.Bookings(system, Day(r.Q("date")), Day(r.Q("date"))))
                    sb.Append($"<tr><td><a class=\"booking\" data-pnr=\"{b.pnr}\" href=\"/booking?id={b.id}\">{b.pnr}</a></td><td>{E(b.passengers[0].last)}</td></tr>\n");
                return Resp.Html(Page("Bookings", sb.Append("</tbody></table>").ToString()));
            case "/booking":
                var k = Db.bookings.FirstOrDefault(x => x.system == system && x.id.ToString() == r.Q("id"));
                return k == null ? null : Resp.Html(Page("Booking " + k.pnr, Booking(k)));
        }
        return null;
    }

    static string Row(params string[] cells) => "<tr>" + string.Concat(cells.Select(c => "<td>" + E(c) + "</td>")) + "</tr>\n";

    static string Booking(Booking b) =>
        $"<p>Sales point: <span id=\"salesPoint\">{E(b.salesPoint)}</span></p>\n<p>Agency: <span id=\"agency\">{E(b.agency)}</span> " +
        $"<span id=\"email\">{E(b.email)}</span> <span id=\"phone\">{E(b.phone)}</span></p>\n" +
        "<table id=\"passengers\"><thead><tr><th>Title</th><th>First name</th><th>Surname</th><th>Ticket</th><th>Fare</th><th>Tax</th><th>Surcharge</th></tr></thead><tbody>\n" +
        string.Concat(b.passengers.Select(p => Row(p.title, p.first, p.last, p.ticket, Amount(p.fare), Amount(p.tax), Amount(p.surcharge)))) +
        "</tbody></table>\n<table id=\"flights\"><thead><tr><th>Flight</th><th>From</th><th>To</th><th>Date</th><th>Departure</th><th>Arrival</th></tr></thead><tbody>\n" +
        string.Concat(b.flights.Select(f => Row(f.no, f.from, f.to, f.date, f.dep, f.arr))) + "</tbody></table>";
}
