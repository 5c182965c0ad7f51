/*
 * Runs IATI for one day and checks every row against the sample orders and the first order's
 * agency email, then checks that a PNR limits the run to that order.
 */
using System.Linq;
using VelvoDor;
using Xunit;

public class IatiTests
{
    [Fact]
    public void ListsTheOrdersOfTheDay()
    {
        var form = Ui.RunAs("IATI", "2026-12-01");
        Assert.Equal(form.lang.conn_status_completed, form.toolStripStatusLabel1.Text);
        Expect.Rows(form, Ui.Bookings("IATI", "2026-12-01"), no => no);
        Assert.Equal("info@reisen-sonne.de", form.Rezervasyonlar[0].acente.email);
    }

    [Fact]
    public void PnrNarrowsTheRunToThatOrder()
    {
        var form = Ui.RunAs("IATI", "2026-12-01", pnr: "IA7MZ9");
        Expect.Rows(form, Ui.Bookings("IATI", "2026-12-01").Where(b => (string)b["pnr"] == "IA7MZ9"), no => no);
    }

}
