/*
 * Runs the THY and THYKB portals for one day and checks each ticket row against the sample file,
 * with spaces removed from flight numbers. ThyParseTests feeds THY_Parse a hand-written receipt,
 * so its parsing rules are checked without any portal session.
 */
using System.Linq;
using System.Windows.Forms;
using VelvoDor;
using Xunit;

public class ThyTests
{
    [Fact]
    public void ThyListsTheTicketsOfTheDay()
    {
        var form = Ui.RunAs("THY", "2026-12-01");
        Assert.Equal(form.lang.conn_status_completed, form.toolStripStatusLabel1.Text);
        Expect.Rows(form, Ui.Bookings("THY", "2026-12-01"), no => no.Replace(" ", ""));
        // The run's day 2026-12-01 is expected back on the reservation as 01.12.2026.
        Assert.Equal("01.12.2026", form.Rezervasyonlar[0].tarih);
    }

    [Fact]
    public void ThykbListsTheTicketsOfTheDayWithTheTicketPagesTimes()
    {
        var form = Ui.RunAs("THYKB", "2026-12-01");
        Assert.Equal(form.lang.conn_status_completed, form.toolStripStatusLabel1.Text);
        Expect.Rows(form, Ui.Bookings("THYKB", "2026-12-01"), no => no.Replace(" ", ""));
    }

    [Fact]
    public void PnrNarrowsTheRunToItsTickets()
    {
        var form = Ui.RunAs("THY", "2026-12-01", pnr: "TK7QW3");
        Expect.Rows(form, Ui.Bookings("THY", "2026-12-01").Where(b => (string)b["pnr"] == "TK7QW3"), no => no.Replace(" ", ""));
    }

}

public class ThyParseTests
{
    /// <summary>
    /// The parsed reservation reaches the test only through the callback given to initParser; rez
    /// stays null if passData never calls it.
    /// </summary>
    static Form1.Rezervasyon Parse(string text)
    {
        Form1.Rezervasyon rez = null;
        var parser = new THY_Parse();
        parser.initParser(new WebBrowser(), r => rez = r);
        parser.passData(text);
        return rez;
    }

    /// <summary>A receipt's ISSUED BY over two lines, its TAXES lines summed (one with a currency code), two given names before a MISS title with INF, and a flight line.</summary>
    [Fact]
    public void ReceiptRules()
    {
        // Taxes are expected summed as 10.25 + 5.50 + 1.00 = 16.75, with the total 100.00 + 16.75
        // = 116.75. The KOELN line continues ISSUED BY, and the two given names ADA NUR come
        // before the MISS INF title.
        var rez = Parse("ITINERARY RECEIPT UPDATED\n-------------------------------\nPAX NAME: ERDEM/ADA NUR MISS INF\nTICKET NUMBERS: 2350000000001\nPNR REFERENCE: AB12CD\n" +
            "ISSUED ON: 20261201 ISTANBUL\nISSUED BY: DE/SONNE REISEN\nKOELN\nYOLCU MAILI: a@b.de\n-------------------------------\nCPN FROM TO FLIGHT TIME STATUS DATE\n" +
            "1 IST ADB TK2120 08:00 OK 05DEC26\n-------------------------------\nBASE FARE: TRY 100.00\nTAXES YQ: 10.25\nTAXES VQ: 5.50\nTAXES XY: TRY 1.00\nTOTAL AMOUNT: TRY 116.75\nFORM OF PAYMENT: CASH\n");
        var pax = rez.yolcular.Single();
        Assert.Equal(new[] { "ADA NUR", "ERDEM", "INF", "100.00", "16.75", "116.75" }, new[] { pax.ad, pax.soyad, pax.cinsiyet, pax.ucret, pax.vergi, pax.fiyat });
        // The two ISSUED BY lines are expected to be joined with a space, with "DE/" turned into
        // "DE / ".
        Assert.Equal("DE / SONNE REISEN KOELN", rez.satis_yeri);
        // The receipt line has only a departure time, so the arrival is expected empty; the date
        // 05DEC26 is expected as 05.12.2026.
        Assert.Equal(new[] { "TK2120", "IST", "ADB", "05.12.2026", "08:00", "" }, new[] { rez.ucuslar[0].ucus_no, rez.ucuslar[0].kalkis_yeri, rez.ucuslar[0].varis_yeri, rez.ucuslar[0].tarih, rez.ucuslar[0].kalkis_saati, rez.ucuslar[0].varis_saati });
        // ISSUED ON 20261201 gives the reservation date.
        Assert.Equal("01.12.2026", rez.tarih);
    }
}
