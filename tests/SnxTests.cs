using System.Linq;
using VelvoDor;
using Xunit;

public class SnxTests
{
    /// <summary>The fee billed later on a ticket is merged into its row; the reversed sale drops out.</summary>
    [Fact]
    public void ListsTheInvoicedBookingsOfTheDayWithMergedTickets()
    {
        var form = Ui.RunAs("SNX", "2026-12-01");
        Assert.Equal(form.lang.conn_status_completed, form.toolStripStatusLabel1.Text);
        var expected = Ui.Bookings("SNX", "2026-12-01").Where(b => !b.ContainsKey("variant")).ToList();
        Expect.Rows(form, expected, no => no.Replace(" ", ""));
        Assert.Equal("Petra Sonne", form.Rezervasyonlar[0].acente.ad);
    }

    [Fact]
    public void PnrNarrowsTheRunToThatBooking()
    {
        var form = Ui.RunAs("SNX", "2026-12-01", pnr: "XQ2N7D");
        Expect.Rows(form, Ui.Bookings("SNX", "2026-12-01").Where(b => (string)b["pnr"] == "XQ2N7D"), no => no.Replace(" ", ""));
    }

}
