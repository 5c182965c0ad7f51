using System.Linq;
using System.Windows.Forms;
using VelvoDor;
using Xunit;

/// <summary>
/// PGS and OHY. Their own login step stops at HtmlElement.Focus() under Mono, so the session is
/// opened by filling the portal's login form in the same browser, and the run starts from the
/// member page.
/// </summary>
public class JspTests
{
    static Form1 Pgs(string password = null, Form1 form = null) => Ui.LogIn("https://agency.flypgs.com/index.jsp", doc =>
    {
        var a = Ui.Account("PGS");
        Ui.Set(doc, "USERNAME", (string)a["user"]);
        Ui.Set(doc, "PASSWORD", password ?? (string)a["password"]);
        Ui.Set(doc, "OTP_INPUT", (string)a["agentId"]);
        doc.InvokeScript("getSrCode");
        doc.InvokeScript("logon");
    }, form);

    static Form1 Ohy(string password = null, Form1 form = null) => Ui.LogIn("https://acente.onurair.com/index.jsp", doc =>
    {
        var a = Ui.Account("OHY");
        Ui.Set(doc, "USERNAME", (string)a["user"]);
        Ui.Set(doc, "PASSWORD", password ?? (string)a["password"]);
        doc.All.GetElementsByName("form1")[0].InvokeMember("submit");
    }, form);

    /// <summary>PC4TR7's later fee is merged into its ticket, the reversed PC1ZX9 totals zero and PC5NP8's unreadable total counts as zero, so both are dropped; the optioned PC6OP3 is skipped.</summary>
    [Fact]
    public void PgsListsTheDaysTicketsMergedWithoutZeroTotalsOrOptions()
    {
        var form = Ui.Run("PGS", "2026-12-01", "", "", form: Pgs());
        Assert.Equal(form.lang.conn_status_completed, form.toolStripStatusLabel1.Text);
        Expect.Rows(form, Ui.Bookings("PGS", "2026-12-01").Where(b => (string)b["pnr"] == "PC4TR7" || (string)b["pnr"] == "PC8KD2"), no => no);
        Assert.Equal("+49 221 123456", form.Rezervasyonlar[0].acente.telefon);
    }

    [Fact]
    public void PgsPnrNarrowsTheRun()
    {
        var form = Ui.Run("PGS", "2026-12-01", "", "", pnr: "PC8KD2", form: Pgs());
        Expect.Rows(form, Ui.Bookings("PGS", "2026-12-01").Where(b => (string)b["pnr"] == "PC8KD2"), no => no);
    }

    /// <summary>A booking the agency may not view shows the permission error, which is confirmed, and the run goes on.</summary>
    [Fact]
    public void PgsPermissionErrorSkipsThatBooking()
    {
        var form = Pgs();
        var closer = new Timer { Interval = 200 };
        closer.Tick += (s, e) => { foreach (var f in Application.OpenForms.Cast<Form>().Where(f => f != form).ToList()) f.Close(); };
        closer.Start();
        form = Ui.Run("PGS", "2026-12-03", "", "", form: form);
        closer.Stop();
        Assert.Equal(new[] { "PC7GH1" }, form.Rezervasyonlar.Select(r => r.pnr));
        Assert.Equal(form.lang.conn_status_completed, form.toolStripStatusLabel1.Text);
    }

    /// <summary>OH5AB1's later fee is merged, the cancelled OH9CD2 is skipped, OH6NP5's unreadable total counts as zero and is dropped, and the next day's OH7GH4 that the search includes is left out.</summary>
    [Fact]
    public void OhyListsTheDaysTicketsWithoutTheNextDay()
    {
        var form = Ui.Run("OHY", "2026-12-01", "", "", form: Ohy());
        Assert.Equal(form.lang.conn_status_completed, form.toolStripStatusLabel1.Text);
        Expect.Rows(form, Ui.Bookings("OHY", "2026-12-01").Where(b => !b.ContainsKey("status") && !b.ContainsKey("variant")), no => no);
        Assert.Equal("+49221123456", form.Rezervasyonlar[0].acente.telefon);
    }

    /// <summary>A run started without a session shows the login page; a wrong login typed there ends on the error page.</summary>
    [Theory]
    [InlineData("PGS")]
    [InlineData("OHY")]
    public void WrongLoginOnTheLoginPageEndsWithError(string tag)
    {
        var form = Ui.Open();
        form.comboAirline.Text = tag;
        form.btnStart.PerformClick();
        if (tag == "PGS") Pgs("wrong", form); else Ohy("wrong", form);
        Ui.Pump(() => !form.inAction);
        Assert.False(form.inAction);
        Assert.Equal(form.lang.conn_status_error, form.toolStripStatusLabel1.Text);
    }
}
