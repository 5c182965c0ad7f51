using System.Linq;
using VelvoDor;
using Xunit;

public class SnxTests
{
    static Form1 Run(string day, string password = null, string pnr = "")
    {
        var account = Ui.Account("SNX");
        return Ui.Run("SNX", day, (string)account["user"], password ?? (string)account["password"], (string)account["agentId"], pnr);
    }

    /// <summary>The fee billed later on a ticket is merged into its row; the reversed sale drops out.</summary>
    [Fact]
    public void ListsTheInvoicedBookingsOfTheDayWithMergedTickets()
    {
        var form = Run("2026-12-01");
        Assert.Equal(form.lang.conn_status_completed, form.toolStripStatusLabel1.Text);
        var expected = Ui.Bookings("SNX", "2026-12-01").Where(b => !b.ContainsKey("variant")).ToList();
        Expect.Rows(form, expected, no => no.Replace(" ", ""));
        Assert.Equal("Petra Sonne", form.Rezervasyonlar[0].acente.ad);
    }

    [Fact]
    public void PnrNarrowsTheRunToThatBooking()
    {
        var form = Run("2026-12-01", pnr: "XQ2N7D");
        Expect.Rows(form, Ui.Bookings("SNX", "2026-12-01").Where(b => (string)b["pnr"] == "XQ2N7D"), no => no.Replace(" ", ""));
    }

    [Fact]
    public void EmptyDayEndsWithNotFound()
    {
        var form = Run("2026-12-02");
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
