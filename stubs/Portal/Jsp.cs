// Portal replacement (stubs/): the .jsp agency pages of PGS and OHY, in the shapes src/PGS.cs and
// src/OHY.cs read. The two portals differ in the login form, the names of the report's date
// fields, the cells of a ticket row and the booking page.
using System.Globalization;
using System.Text;
using static Portal.Server;

namespace Portal;

public static class Jsp
{
    public static Resp Serve(Req r, string system)
    {
        var pgs = system == "PGS";
        switch (r.Path)
        {
            case "/index.jsp":
                return LoginPage(r, system);
            case "/Error.jsp":
                return ErrorPage(pgs, r.Q("code") == "auth" ? "Bu rezervasyonu görüntüleme yetkiniz bulunmamaktadır." : "Kullanıcı adı veya şifre hatalı.");
        }
        if (!r.Path.EndsWith(".jsp"))
            return null;
        if (r.User == null)
            return Resp.Redirect("/index.jsp");
        switch (r.Path)
        {
            case "/MemberRezvEntry.jsp":
                return Resp.Html(Page("Acente", "<h1>Hoş geldiniz " + E(r.User.user) + "</h1>"));
            case "/AllSalesRepSum.jsp":
                return Summary(r, pgs);
            case "/AllSalesRep.jsp":
                return Report(r, system);
            case "/RezvEdit.jsp":
                return Booking(r, system);
            case "/RezvContactsChange.jsp":
                return Contacts(r, system);
        }
        return null;
    }

    /// <summary>The login page; PGS asks for the one-time code (the agent id) in OTP_INPUT as well.</summary>
    static Resp LoginPage(Req r, string system)
    {
        var pgs = system == "PGS";
        if (r.Method == "POST")
        {
            var a = Login(system, x => x.user == r.F("USERNAME") && x.password == r.F("PASSWORD") && (!pgs || (x.agentId == r.F("OTP_INPUT") && r.F("SRCODE") != "")));
            return a == null ? Resp.Redirect("/Error.jsp") : Open(a, Resp.Redirect("/MemberRezvEntry.jsp"));
        }
        var form = "<form name=\"form1\" method=\"post\" action=\"/index.jsp\">\n<input name=\"USERNAME\" type=\"text\">\n<input name=\"PASSWORD\" type=\"password\">\n" +
            (pgs ? "<input id=\"clickedButton\" name=\"clickedButton\" type=\"hidden\" value=\"\">\n<input name=\"SRCODE\" type=\"hidden\" value=\"\">\n<input name=\"OTP_INPUT\" type=\"text\">\n" +
                   "<script>function getSrCode(){document.form1.SRCODE.value='" + Guid.NewGuid().ToString("N")[..8] + "';}\n" +
                   "function logon(){var f=document.form1;if(f.SRCODE.value!=''&&f.PASSWORD.value!=''&&f.OTP_INPUT.value!='')f.submit();}</script>\n"
                 : "<input type=\"submit\" value=\"Giriş\">\n") + "</form>";
        return Resp.Html(Page(system + " Acente Girişi", form));
    }

    static Resp ErrorPage(bool pgs, string message) =>
        Resp.Html(Page("Hata", "<table><tr><td class=\"warning\"><img src=\"/images/exclamation.gif\"></td><td class=\"warning\">" + E(message) + "</td></tr>\n" +
            "<tr><td>" + (pgs ? "Error Code\\Hata Kodu:" : "Hata Kodu:") + " <b>E102</b></td></tr></table>"));

    /// <summary>The summary: the date search, and once searched, the div that opens the detailed report.</summary>
    static Resp Summary(Req r, bool pgs)
    {
        string from = pgs ? "DBDATE" : "DBSTARTDATE", to = pgs ? "DBDATE_END" : "DBENDDATE";
        var sb = new StringBuilder($"<form name=\"searchForm\" method=\"post\" action=\"/AllSalesRepSum.jsp\">\n<input id=\"{from}\" name=\"{from}\" type=\"text\">\n<input id=\"{to}\" name=\"{to}\" type=\"text\">\n</form>\n" +
            "<script>function search(){document.searchForm.submit();}\nfunction displayReport(){document.getElementById('reportForm').submit();}</script>\n");
        if (r.Method == "POST")
        {
            var sales = Server.Bookings(r.User.system, Day(r.F(from)), Day(r.F(to)));
            sb.Append($"<p>{sales.Count} PNR</p>\n");
            if (sales.Count > 0)
                sb.Append($"<form id=\"reportForm\" method=\"get\" action=\"/AllSalesRep.jsp\"><input type=\"hidden\" name=\"from\" value=\"{r.F(from)}\"><input type=\"hidden\" name=\"to\" value=\"{r.F(to)}\"></form>\n" +
                    "<div class=\"report\"><div onclick=\"displayReport()\">Satış Raporu</div></div>\n");
        }
        return Resp.Html(Page("Satış Özeti", sb.ToString()));
    }

    /// <summary>
    /// The detailed report: per ticket a row of 16 cells and a row with sales point and passenger.
    /// A later fee is a second row of the same ticket; a reversed sale is a negative second row.
    /// </summary>
    static Resp Report(Req r, string system)
    {
        var pgs = system == "PGS";
        var sb = new StringBuilder("<form name=\"form1\" method=\"post\" action=\"/AllSalesRep.jsp\">\n<table><tbody>\n");
        foreach (var b in Server.Bookings(system, Day(r.Q("from")), Day(r.Q("to"))))
            foreach (var p in b.passengers)
            {
                Rows(sb, b, p, pgs, p.fare, p.tax, p.surcharge);
                if (p.fee != 0) Rows(sb, b, p, pgs, 0, 0, p.fee);
                if (b.variant == "reversed") Rows(sb, b, p, pgs, -p.fare, -p.tax, -p.surcharge);
            }
        return Resp.Html(Page("Satış Raporu", sb.Append("</tbody></table>\n</form>").ToString()));
    }

    static void Rows(StringBuilder sb, Booking b, Passenger p, bool pgs, decimal fare, decimal tax, decimal surcharge)
    {
        var c = Enumerable.Repeat("0.00", 16).ToArray();
        c[0] = "1"; c[1] = b.Day.ToString("dd-MM-yyyy", CultureInfo.InvariantCulture) + " 10:15";
        c[2] = $"<a href=\"/RezvEdit.jsp?pnr={b.pnr}\">{b.pnr}</a>"; c[3] = $"ETKT ({p.ticket})";
        c[4] = Amount(fare); c[pgs ? 5 : 6] = Amount(tax); c[12] = Amount(surcharge);
        c[pgs ? 15 : 13] = b.variant == "unpriced" ? "-" : Amount(fare + tax + surcharge);
        string title = pgs ? p.title switch { "MR" => "Bay", "MRS" => "Bayan", "CHD" => "Çocuk", _ => "Bebek" } : p.title;
        sb.Append("<tr class=\"lightRow\">" + string.Concat(c.Select(x => "<td>" + x + "</td>")) + "</tr>\n");
        sb.Append($"<tr><td colspan=\"16\">{E(b.salesPoint)}: {(p.title == "CHD" ? "CHD" : p.title == "INF" ? "INF" : "ADT")}: {E(p.last)} {E(p.first)}\\{title}</td></tr>\n");
    }

    static string Cell(string label, string value) => $"<td><span>{label}</span><span>{E(value)}</span></td>";

    /// <summary>The booking page; the session remembers it for the contact page.</summary>
    static Resp Booking(Req r, string system)
    {
        var b = Db.bookings.FirstOrDefault(x => x.system == system && x.pnr == r.Q("pnr"));
        if (b == null || b.variant == "foreign")
            return Resp.Redirect("/Error.jsp?code=auth");
        r.State["pnr"] = b.pnr;
        var pgs = system == "PGS";
        var sb = new StringBuilder("<form name=\"form1\" method=\"post\" action=\"/RezvEdit.jsp\">\n");
        if (b.status == "option") sb.Append("<h2>Opsiyonlu PNR</h2>\n");
        if (b.status == "cancelled") sb.Append(pgs ? "<h2>İptal Edilmiş PNR</h2>\n" : "<h2>Iptal Edilmis PNR</h2>\n");
        if (pgs)
        {
            sb.Append("<table><tbody>\n<tr><th>#</th><th>Uçuş</th><th>Tarih</th><th>Kalkış</th><th>Varış</th><th>Nereden</th><th>-</th><th>Nereye</th></tr>\n");
            int n = 0;
            foreach (var f in b.flights)
                sb.Append($"<tr class=\"{(n % 2 == 0 ? "oddRowBlack" : "lightRow")}\"><td><input type=\"hidden\" name=\"SEGISN{++n}\" value=\"{n}\"></td><td>{f.no}</td>" +
                    Cell("Tarih", Short(f.date)) + Cell("Kalkış", f.dep) + Cell("Varış", f.arr + "/+0") + Cell("Nereden", f.from) + "<td>-</td>" + Cell("Nereye", f.to) + "</tr>\n");
            sb.Append($"</tbody></table>\n<div><span class=\"pnr-text\">Satiş Yeri: <span>{E(b.salesPoint)}</span></span> <span>Acente:</span><span>{E(b.agency)}</span>" +
                $"<span>Telefon:</span><span>{E(b.phone)}</span><span>Faks:</span><span>-</span><span>E-posta:</span><span>{E(b.email)}</span></div>\n");
        }
        else
        {
            sb.Append("<div><div class=\"dataTable\"><table><tbody>\n<tr><td>#</td><td>Uçuş No</td><td>Nereden</td><td>Nereye</td><td>Sınıf</td><td>Tarih</td><td>Gün</td><td>Kalkış</td><td>Varış</td></tr>\n");
            int n = 0;
            foreach (var f in b.flights)
                sb.Append($"<tr class=\"{(n++ % 2 == 0 ? "oddRowBlack" : "lightRow")}\"><td>{n}</td><td>{f.no}</td><td>{f.from} Havalimanı</td><td>{f.to} Havalimanı</td><td>Y</td><td>{Short(f.date)}</td><td>-</td><td>{f.dep}</td><td>{f.arr}/+0</td></tr>\n");
            sb.Append("</tbody></table></div></div>\n<div><h3>Bilet Numaralari</h3><div class=\"dataTable\"><table><tbody>\n");
            foreach (var p in b.passengers)
                foreach (var f in b.flights)
                    sb.Append($"<tr class=\"oddrow\"><td>{E(p.last)}</td><td>{p.ticket}</td><td>{f.from}-{f.to} {f.date.Replace('.', '/')}</td></tr>\n");
            sb.Append("</tbody></table></div></div>\n");
        }
        return Resp.Html(Page("Rezervasyon " + b.pnr, sb.Append("</form>").ToString()));
    }

    static string Short(string ddMMyyyy) => ddMMyyyy.Substring(0, 6).Replace('.', '/') + ddMMyyyy.Substring(8);

    /// <summary>OHY's contact page of the booking last opened in this session.</summary>
    static Resp Contacts(Req r, string system)
    {
        var b = Db.bookings.First(x => x.system == system && x.pnr == r.State.GetValueOrDefault("pnr"));
        var phone = (b.phone ?? "").Split(' ');
        string Input(string name, string value) => $"<input id=\"{name}\" name=\"{name}\" value=\"{E(value)}\">\n";
        return Resp.Html(Page("İletişim", "<form name=\"form1\" method=\"post\" action=\"/RezvContactsChange.jsp\">\n" + Input("ContactName", b.agency) + Input("Email", b.email) +
            Input("PhoneCountryCode", phone[0]) + Input("PhoneAreaCode", phone.ElementAtOrDefault(1)) + Input("PhoneNumber", phone.ElementAtOrDefault(2)) + "</form>"));
    }
}
