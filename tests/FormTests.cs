/*
 * Tests the window's parts that work without a portal: the HTML report built from reservations,
 * the text helpers the handlers call, NextRez's end-of-run check, the German labels and the report
 * button. Rez builds reservations with a chosen number of identical passengers and flights, so the
 * report's counts and totals can be worked out by hand.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using VelvoDor;
using Xunit;

public class FormTests
{
    /// <summary>
    /// Each passenger gets the ticket number pnr plus its index and the amounts 100.50 + 20.25 +
    /// 5.00 = 125.75; each flight gets the number TK10 plus its index.
    /// </summary>
    static Form1.Rezervasyon Rez(string pnr, int passengers, int flights)
    {
        var rez = new Form1.Rezervasyon { pnr = pnr };
        for (int i = 0; i < passengers; i++)
            rez.yolcular.Add(new Form1.Yolcu_Struct { bilet_no = pnr + i, cinsiyet = "MR", ad = "AD" + i, soyad = "SOYAD", ucret = "100.50", vergi = "20.25", surcharge = "5.00", fiyat = "125.75" });
        for (int i = 0; i < flights; i++)
            rez.ucuslar.Add(new Form1.Ucus_Struct { ucus_no = "TK10" + i, tarih = "01.12.2026", kalkis_yeri = "IST", varis_yeri = "AYT", kalkis_saati = "08:00", varis_saati = "09:30" });
        return rez;
    }

    [Fact]
    public void ReportSpansSharedCellsAndTotalsTheAmounts()
    {
        var html = htmlpdf.generateHTML(new List<Form1.Rezervasyon> { Rez("ABC123", 2, 2), Rez("XYZ789", 1, 1) }, "01/12/2026", "PGS_20261201.html", "PGS");
        Assert.DoesNotContain("{{", html);
        Assert.Contains("PGS - 01/12/2026", html);
        Assert.Contains("Rezervasyon: 2 / Bilet: 3", html);
        Assert.Equal(13, Regex.Matches(html, "<th>").Count);
        // ABC123 has two passengers, so the cells they share are expected to span two rows, six
        // such cells in all.
        Assert.Equal(6, Regex.Matches(html, "rowspan=\"2\"").Count);
        Assert.Contains("<td rowspan=\"2\">TK100<br/>TK101</td>", html);
        Assert.Contains("<tr><td>ABC1231</td><td>MR</td><td>AD1 SOYAD</td><td>100.50</td>", html);
        Assert.Contains("<tr><td>2</td><td>XYZ789</td>", html);
        // Three tickets over two reservations give fares 3 × 100.50 = 301.5, taxes 3 × 20.25 =
        // 60.75, surcharges 3 × 5 = 15 and a total of 3 × 125.75 = 377.25.
        Assert.Contains("<td>301.5</td><td>60.75</td><td>15</td><td>377.25</td></tr>", html);
    }

    [Fact]
    public void HelpersReadWhatTheHandlersFeedThem()
    {
        var form = new Form1(language.lang.turkce);
        // Lines are summed as amounts: 12.50 + 3.00 = 15.50. Empty lines add nothing, so "7"
        // followed by blank lines gives 7.00.
        Assert.Equal("15.50", form.EvalPriceExp("12.50\n3.00"));
        Assert.Equal("7.00", form.EvalPriceExp("7\n\n"));
        Assert.Equal("AYT", form.ParseParantez("Antalya (AYT)"));
        // The expected 4711 shows that the first parenthesised text in the markup is returned, not
        // the later (x).
        Assert.Equal("4711", form.ParseParantez("<tr class=\"searching\" onclick=\"detail(4711)\"><td>(x)</td></tr>"));
        Assert.Equal("MRS", form.ConvertGender("Bayan "));
        Assert.Equal("INF", form.ConvertGender("INF"));
        Assert.Equal("70101", form.ParseQueryParam("https://www.dusair.de/PA_BookingView2.aspx?BookingID=70101&x=1", "BookingID"));
    }

    [Fact]
    public void NextRezEndsTheRunOnceNoTicketRemains()
    {
        var form = new Form1(language.lang.turkce) { inAction = true };
        form.TicketList.AddRange(new[] { new Form1.Ticket_Struct(), new Form1.Ticket_Struct() });
        form.CurrentTicket = 1;
        // With two tickets, index 1 still has a ticket after it, so the run stays active; index 2
        // equals the count and ends it.
        form.NextRez();
        Assert.True(form.inAction);
        form.CurrentTicket = 2;
        form.NextRez();
        Assert.False(form.inAction);
        Assert.True(form.btnStart.Enabled);
        Assert.Equal(form.lang.conn_status_completed, form.toolStripStatusLabel1.Text);
    }

    [Fact]
    public void GermanWindowShowsGermanStrings()
    {
        var form = new Form1(language.lang.deutsch);
        var de = new language(language.lang.deutsch);
        Assert.Equal(de.app_titlebar, form.Text);
        Assert.Equal(de.btn_start, form.btnStart.Text);
        Assert.Equal(de.btn_migrate, form.btnMigrate.Text);
        // The first flight column's header is expected to carry the prefix "(H) " before the
        // translated text.
        Assert.Equal("(H) " + de.res_field_flight_code, form.listView1.Columns[5].Text);
        // Choosing an airline relabels the user box: THY asks for its own code, while DUS asks for
        // the plain username.
        form.comboAirline.Text = "THY";
        Assert.Equal(de.acc_thy_sonic_code, form.labelUser.Text);
        form.comboAirline.Text = "DUS";
        Assert.Equal(de.acc_field_username, form.labelUser.Text);
    }

    [Fact]
    public void ReportButtonWritesTheListedReservations()
    {
        var form = new Form1(language.lang.turkce);
        // With no reservations, Migrate reports not-found before any airline or date has been set.
        form.Migrate();
        Assert.Equal(form.lang.mig_status_notfound, form.toolStripStatusLabel1.Text);
        form.comboAirline.Text = "DUS";
        // The report file name is expected to be the airline plus tarih as yyyyMMdd, written under
        // reports, here DUS_20261201.html.
        form.Aktarma.tarih = new System.DateTime(2026, 12, 1);
        form.Aktarma.str_tarih = "01/12/2026";
        form.Rezervasyonlar.Add(Rez("DS7K2P", 1, 1));
        form.Migrate();
        Assert.Equal(form.lang.mig_status_completed, form.toolStripStatusLabel1.Text);
        Assert.Contains("DS7K2P", File.ReadAllText(Path.Combine("reports", "DUS_20261201.html")));
    }
}
