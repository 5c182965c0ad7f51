using System.Linq;
using VelvoDor;
using Xunit;

public class DusTests
{
    static Form1 Run(string day, string password = null, string pnr = "")
    {
        var account = Ui.Account("DUS");
        return Ui.Run("DUS", day, (string)account["user"], password ?? (string)account["password"], "", pnr);
    }

    [Fact]
    public void ListsTheConfirmedBookingsOfTheDay()
    {
        var form = Run("2026-12-01");
        var expected = Ui.Bookings("DUS", "2026-12-01").Where(b => !b.ContainsKey("status")).ToList();
        Assert.Equal(form.lang.conn_status_completed, form.toolStripStatusLabel1.Text);
        Assert.Equal(expected.Select(b => (string)b["pnr"]), form.Rezervasyonlar.Select(r => r.pnr));
        var rows = Ui.Rows(form);
        var passengers = expected.SelectMany(b => Ui.Items(b, "passengers").Select(p => new { b, p })).ToList();
        Assert.Equal(passengers.Count, rows.Count);
        for (int i = 0; i < rows.Count; i++)
        {
            var b = passengers[i].b; var p = passengers[i].p;
            var flight = Ui.Items(b, "flights").First();
            Assert.Equal(new[] { "Card", (string)b["pnr"], (string)p["ticket"], (string)p["title"], p["first"] + " " + p["last"],
                ((string)flight["no"]).Replace(" ", ""), (string)flight["date"], flight["from"] + "/" + flight["to"], flight["dep"] + "/" + flight["arr"] }, rows[i].Take(9));
            Assert.Equal(new[] { Ui.Amount(p["fare"]), Ui.Amount(p["tax"]), Ui.Amount(p["surcharge"]),
                Ui.Amount((decimal)p["fare"] + (decimal)p["tax"] + (decimal)p["surcharge"]), (string)b["salesPoint"] }, rows[i].Skip(21).Take(5));
        }
    }

    [Fact]
    public void PnrNarrowsTheRunToThatBooking()
    {
        var form = Run("2026-12-02", pnr: "DSR5T1");
        var rows = Ui.Rows(form);
        Assert.Equal(new[] { "DSR5T1" }, form.Rezervasyonlar.Select(r => r.pnr));
        Assert.Equal(new[] { "ALI KAYA", "ZEYNEP KAYA", "EMRE KAYA" }, rows.Select(r => r[4]));
        Assert.Equal(new[] { "DS114", "03.01.2027", "IST/DUS", "12:00/14:20" }, rows[2].Skip(17).Take(4));
        Assert.Equal(form.lang.conn_status_completed, form.toolStripStatusLabel1.Text);
    }

    [Fact]
    public void EmptyDayEndsWithNotFound()
    {
        var form = Run("2026-12-05");
        Assert.Empty(form.Rezervasyonlar);
        Assert.Equal(form.lang.mig_status_notfound, form.toolStripStatusLabel1.Text);
    }

    [Fact]
    public void WrongPasswordEndsWithError()
    {
        var form = Run("2026-12-01", password: "falsch");
        Assert.Empty(form.Rezervasyonlar);
        Assert.Equal(form.lang.conn_status_error, form.toolStripStatusLabel1.Text);
    }

    [Fact]
    public void PinFormLogsInWithTheAgentId()
    {
        var form = Ui.Open();
        form.webBrowser1.Navigate("https://www.dusair.de/Default.aspx?login=pin");
        Ui.Pump(() => form.webBrowser1.Document?.GetElementById("ContentPlaceHolder1_TBPINCode") != null);
        form = Ui.Run("DUS", "2026-12-01", "", "", (string)Ui.Account("DUS")["agentId"], form: form);
        Assert.Equal(new[] { "DS7K2P", "DS9QX4" }, form.Rezervasyonlar.Select(r => r.pnr));
    }
}
