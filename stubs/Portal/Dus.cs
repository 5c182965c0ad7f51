// Portal replacement (stubs/): the DUS agency pages, in the shapes src/DUS.cs reads.
using System.Text;
using static Portal.Server;

namespace Portal;

public static class Dus
{
    public static Resp Serve(Req r)
    {
        switch (r.Path)
        {
            case "/Default.aspx":
                return Default(r);
            case "/Error.aspx":
                return Resp.Html(Page("Fehler", "<p>Die Seite ist nicht verfügbar.</p>"));
            case "/Home.aspx":
                return r.User == null ? Resp.Redirect("/Default.aspx") : Resp.Html(Page("Home", Header(true) + "<h1>Willkommen</h1>"));
            case "/PA_Bookings.aspx":
                return r.User == null ? Resp.Redirect("/Default.aspx") : Bookings(r);
            case "/PA_BookingView2.aspx":
                return r.User == null ? Resp.Redirect("/Default.aspx") : View(r);
        }
        return null;
    }

    static string Header(bool loggedIn) =>
        $"<div id=\"header\"><a id=\"HL_Agent\" href=\"{(loggedIn ? "/Default.aspx?prcs=logout" : "/Default.aspx")}\">{(loggedIn ? "Abmelden" : "Agentur")}</a></div>\n";

    /// <summary>
    /// The login page: the e-mail form, or the PIN form alone when the browser asked for the PIN
    /// login (the DUSLogin=PIN cookie, set by the link on the e-mail form).
    /// </summary>
    static Resp Default(Req r)
    {
        if (r.Q("prcs") == "logout")
            r.User = null;
        var pin = r.Q("login") == "pin" || r.Ctx.Request.Cookies["DUSLogin"]?.Value == "PIN";
        var message = "";
        if (r.Method == "POST")
        {
            var account = r.Form.ContainsKey("ctl00$ContentPlaceHolder1$BtnLoginWithPIN")
                ? Login("DUS", a => a.agentId == r.F("ctl00$ContentPlaceHolder1$TBPINCode"))
                : Login("DUS", a => a.user == r.F("ctl00$ContentPlaceHolder1$TB_Email") && a.password == r.F("ctl00$ContentPlaceHolder1$TB_Password"));
            if (account != null)
                return Open(account, Resp.Redirect("/Home.aspx"));
            message = pin ? "Geçersiz PIN kodu." : "Yanlış e-posta adresi veya şifre.";
        }
        if (r.User != null)
            return Resp.Html(Page("DUS Agentur", Header(true) + "<span id=\"ContentPlaceHolder1_LblMsg\"></span>"));
        var form = new StringBuilder("<form method=\"post\" action=\"/Default.aspx\">\n");
        if (pin)
            form.Append("<input id=\"ContentPlaceHolder1_TBPINCode\" name=\"ctl00$ContentPlaceHolder1$TBPINCode\" type=\"password\">\n" +
                "<input id=\"ContentPlaceHolder1_BtnLoginWithPIN\" name=\"ctl00$ContentPlaceHolder1$BtnLoginWithPIN\" type=\"submit\" value=\"PIN Login\">\n");
        else
            form.Append("<input id=\"ContentPlaceHolder1_TB_Email\" name=\"ctl00$ContentPlaceHolder1$TB_Email\" type=\"text\">\n" +
                "<input id=\"ContentPlaceHolder1_TB_Password\" name=\"ctl00$ContentPlaceHolder1$TB_Password\" type=\"password\">\n" +
                "<input id=\"ContentPlaceHolder1_BT_Login\" name=\"ctl00$ContentPlaceHolder1$BT_Login\" type=\"submit\" value=\"Login\">\n" +
                "<a href=\"/Default.aspx?login=pin\">PIN</a>\n");
        form.Append($"<span id=\"ContentPlaceHolder1_LblMsg\">{E(message)}</span>\n</form>");
        var resp = Resp.Html(Page("DUS Agentur", Header(false) + form));
        if (r.Q("login") == "pin")
            resp.ExtraCookie = "DUSLogin=PIN; path=/";
        return resp;
    }

    static string Options(string id, string name, params string[] options)
    {
        var sb = new StringBuilder($"<select id=\"{id}\" name=\"{name}\">");
        for (int i = 0; i < options.Length; i++)
            sb.Append($"<option value=\"{i + 1}\"{(i == 0 ? " selected" : "")}>{options[i]}</option>");
        return sb.Append("</select>\n").ToString();
    }

    /// <summary>The bookings form; its postback lists the confirmed bookings of the range asked.</summary>
    static Resp Bookings(Req r)
    {
        var body = new StringBuilder(Header(true) + "<form method=\"post\" action=\"/PA_Bookings.aspx\">\n" +
            "<input id=\"ContentPlaceHolder1_CL_BeginDate_TxtDate\" name=\"BeginDate\" type=\"text\">\n" +
            "<input id=\"ContentPlaceHolder1_CL_EndDate_TxtDate\" name=\"EndDate\" type=\"text\">\n" +
            "<input id=\"ContentPlaceHolder1_TB_PNR\" name=\"PNR\" type=\"text\">\n" +
            Options("ContentPlaceHolder1_DD_StatusID", "StatusID", "Tümü", "Opsiyonlu", "Onaylanmış", "İptal") +
            Options("ContentPlaceHolder1_DD_DateRangeType", "DateRangeType", "Uçuş", "Rezervasyon", "Onayla") +
            "<input id=\"ContentPlaceHolder1_BtnList\" name=\"BtnList\" type=\"submit\" value=\"Listele\">\n</form>\n");
        if (r.Method == "POST")
        {
            var status = r.F("StatusID") == "3" ? "confirmed" : null;
            var list = Server.Bookings("DUS", Day(r.F("BeginDate")), Day(r.F("EndDate")))
                .Where(b => status == null || b.status == status)
                .Where(b => r.F("PNR") == "" || b.pnr == r.F("PNR"));
            body.Append("<table id=\"ContentPlaceHolder1_GV_Bookings\"><tbody>\n");
            foreach (var b in list)
                body.Append($"<tr><td><a href=\"/PA_BookingView2.aspx?BookingID={b.id}\">{b.pnr}</a></td><td>{b.passengers[0].last}</td></tr>\n");
            body.Append("</tbody></table>");
        }
        return Resp.Html(Page("Buchungen", body.ToString()));
    }

    /// <summary>One booking: the header, flight and passenger tables, amounts with decimal commas.</summary>
    static Resp View(Req r)
    {
        var b = Db.bookings.FirstOrDefault(x => x.system == "DUS" && x.id.ToString() == r.Q("BookingID"));
        if (b == null)
            return Resp.Redirect("/Error.aspx");
        var sb = new StringBuilder(Header(true));
        sb.Append($"<table><tbody>\n<tr><td>Verkaufsstelle</td><td>{E(b.salesPoint)}</td></tr>\n<tr><td>Buchung</td><td>{b.id}</td></tr>\n<tr><td>Buchungsnummer</td><td>{b.pnr}</td></tr>\n</tbody></table>\n");
        sb.Append("<table><tbody>\n<tr><td>#</td><td>Flug</td><td>Von</td><td>Nach</td><td>Datum</td><td>Abflug</td><td>Ankunft</td></tr>\n");
        int n = 0;
        foreach (var f in b.flights)
            sb.Append($"<tr><td>{++n}</td><td>{f.no}</td><td>{f.from}</td><td>{f.to}</td><td>{f.date}</td><td>{f.dep}</td><td>{f.arr}</td></tr>\n");
        sb.Append("</tbody></table>\n<table><tbody>\n<tr><td>Anrede</td><td>Nachname</td><td>Vorname</td><td>Typ</td><td>Ticket</td><td>PNR</td><td>Preis</td><td>Steuer</td><td>Zuschlag</td><td>Hin</td><td>Rück</td><td>Preis R</td><td>Steuer R</td><td>Zuschlag R</td></tr>\n");
        foreach (var p in b.passengers)
            sb.Append($"<tr><td>{p.title}</td><td>{E(p.last)}</td><td>{E(p.first)}</td><td>{(p.title == "CHD" || p.title == "INF" ? p.title : "ADT")}</td><td>{p.ticket}</td><td>{b.pnr}</td>" +
                $"<td>{Amount(p.fare, ',')}</td><td>{Amount(p.tax, ',')}</td><td>{Amount(p.surcharge, ',')}</td><td>-</td><td>-</td><td>0,00</td><td>0,00</td><td>0,00</td></tr>\n");
        sb.Append("</tbody></table>");
        return Resp.Html(Page("Buchung " + b.pnr, sb.ToString()));
    }
}
