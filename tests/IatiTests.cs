using System.Linq;
using VelvoDor;
using Xunit;

public class IatiTests
{
    static Form1 Run(string day, string password = null, string pnr = "")
    {
        var account = Ui.Account("IATI");
        return Ui.Run("IATI", day, (string)account["user"], password ?? (string)account["password"], "", pnr);
    }

    [Fact]
    public void ListsTheOrdersOfTheDay()
    {
        var form = Run("2026-12-01");
        Assert.Equal(form.lang.conn_status_completed, form.toolStripStatusLabel1.Text);
        Expect.Rows(form, Ui.Bookings("IATI", "2026-12-01"), no => no);
        Assert.Equal("info@reisen-sonne.de", form.Rezervasyonlar[0].acente.email);
    }

    [Fact]
    public void PnrNarrowsTheRunToThatOrder()
    {
        var form = Run("2026-12-01", pnr: "IA7MZ9");
        Expect.Rows(form, Ui.Bookings("IATI", "2026-12-01").Where(b => (string)b["pnr"] == "IA7MZ9"), no => no);
    }

    [Fact]
    public void EmptyDayEndsWithNotFound()
    {
        var form = Run("2026-12-04");
        Assert.Empty(form.Rezervasyonlar);
        Assert.Equal(form.lang.mig_status_notfound, form.toolStripStatusLabel1.Text);
    }

    [Fact]
    public void WrongLoginEndsWithError()
    {
        var form = Run("2026-12-01", password: "wrong");
        Assert.Empty(form.Rezervasyonlar);
        Assert.Equal(form.lang.conn_status_error, form.toolStripStatusLabel1.Text);
    }
}
