/*
 * Turns a list of reservations into an HTML report by filling a template from the project
 * resources. Each passenger becomes one table row. The reservation-wide cells (number, PNR and
 * four flight columns) either span all of that reservation's passenger rows or are written once
 * when there is a single passenger. Money strings are parsed and summed into four running totals,
 * which go into a closing row. The report name, file name, date, reservation count and ticket
 * count are then put into the template's placeholders.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelvoDor
{
    public class htmlpdf
    {
        public static string generateHTML(List<Form1.Rezervasyon> Rezervasyonlar, string ams_report_date, string ams_filename, string ams_report_name)
        {
            // The template must contain the {{...}} markers replaced at the end. If a marker is
            // missing, Replace finds nothing and that value never appears in the output.
            string ams_html_pdf = Properties.Resources.htmlpdf;
            string ams_html_target = "";
            int ams_rez_count = Rezervasyonlar.Count;
            int ams_ticket_count = 0;
            double ams_ucret_total = 0, ams_vergi_total = 0, ams_surcharge_total = 0, ams_price_total = 0;
            // Running reservation number for the first column. It advances once per reservation,
            // even for one with no passengers, which then adds no row.
            int c = 0;
            Console.WriteLine("RezCount= " + Rezervasyonlar.Count);

            foreach (var reservation in Rezervasyonlar)
            {
                c++;
                string flightnos = "", flightdates = "", flighttimes = "", flightlocs = "", tmp = "";
                int sc = 0;
                foreach (var ucus in reservation.ucuslar)
                {
                    string sep = "";
                    // The separator is empty for the first flight and <br/> after it, so flights A
                    // and B give "A<br/>B" and each list stays in one cell.
                    if (sc++ > 0)
                    {
                        sep = "<br/>";
                    }
                    flightnos = flightnos + sep + ucus.ucus_no;
                    flightdates = flightdates + sep + ucus.tarih;
                    flightlocs = flightlocs + sep + ucus.kalkis_yeri + "/" + ucus.varis_yeri;
                    flighttimes = flighttimes + sep + ucus.kalkis_saati + "/" + ucus.varis_saati;
                }

                // The ticket count is the number of passengers summed over all reservations.
                ams_ticket_count += reservation.yolcular.Count;
                int rp = reservation.yolcular.Count;
                int pc = 0;

                foreach (var passenger in reservation.yolcular)
                {
                    tmp = "<tr>";
                    // With several passengers, only the first row writes the reservation-wide
                    // cells, each with rowspan set to the passenger count. For example, three
                    // passengers give a first row with nine leading cells, six of them with
                    // rowspan 3, and then two rows with only three leading cells; leaving those
                    // cells out of the later rows keeps the columns aligned.
                    if (reservation.yolcular.Count > 1)
                    {
                        if (pc++ == 0)
                        {
                            tmp = tmp + "<td rowspan=\"" + rp + "\">" + c + "</td>";
                            tmp = tmp + "<td rowspan=\"" + rp + "\">" + reservation.pnr + "</td>";
                            tmp = tmp + "<td>" + passenger.bilet_no + "</td>";
                            tmp = tmp + "<td>" + passenger.cinsiyet + "</td>";
                            tmp = tmp + "<td>" + passenger.ad + " " + passenger.soyad + "</td>";
                            tmp = tmp + "<td rowspan=\"" + rp + "\">" + flightnos + "</td>";
                            tmp = tmp + "<td rowspan=\"" + rp + "\">" + flightdates + "</td>";
                            tmp = tmp + "<td rowspan=\"" + rp + "\">" + flightlocs + "</td>";
                            tmp = tmp + "<td rowspan=\"" + rp + "\">" + flighttimes + "</td>";
                        }
                        else
                        {
                            tmp = tmp + "<td>" + passenger.bilet_no + "</td>";
                            tmp = tmp + "<td>" + passenger.cinsiyet + "</td>";
                            tmp = tmp + "<td>" + passenger.ad + " " + passenger.soyad + "</td>";
                        }
                    }
                    else
                    {
                        tmp = tmp + "<td>" + c + "</td>";
                        tmp = tmp + "<td>" + reservation.pnr + "</td>";
                        tmp = tmp + "<td>" + passenger.bilet_no + "</td>";
                        tmp = tmp + "<td>" + passenger.cinsiyet + "</td>";
                        tmp = tmp + "<td>" + passenger.ad + " " + passenger.soyad + "</td>";
                        tmp = tmp + "<td>" + flightnos + "</td>";
                        tmp = tmp + "<td>" + flightdates + "</td>";
                        tmp = tmp + "<td>" + flightlocs + "</td>";
                        tmp = tmp + "<td>" + flighttimes + "</td>";
                    }
                    
                    tmp = tmp + "<td>" + passenger.ucret + "</td>";
                    tmp = tmp + "<td>" + passenger.vergi + "</td>";
                    tmp = tmp + "<td>" + passenger.surcharge + "</td>";
                    tmp = tmp + "<td>" + passenger.fiyat + "</td>";

                    // double.Parse follows the current culture's number format. A non-numeric
                    // string throws FormatException and null throws ArgumentNullException, and
                    // either one ends the whole report with no HTML returned.
                    ams_ucret_total += double.Parse(passenger.ucret);
                    ams_vergi_total += double.Parse(passenger.vergi);
                    ams_surcharge_total += double.Parse(passenger.surcharge);
                    ams_price_total += double.Parse(passenger.fiyat);

                    ams_html_target = ams_html_target + tmp + "</tr>";
                    tmp = "";
                }

            }

            ams_html_target += "<tr>";
            // colspan 9 covers the nine leading columns, so the four totals line up under cost,
            // tax, surcharge and price.
            ams_html_target += "<td colspan=\"9\" style=\"text-align:right;border-left:0px;border-bottom:0px;\">Toplam</td>";
            // Totals use the default double-to-string conversion of the current culture, so the
            // decimal separator follows system settings.
            ams_html_target += "<td>" + ams_ucret_total + "</td>";
            ams_html_target += "<td>" + ams_vergi_total + "</td>";
            ams_html_target += "<td>" + ams_surcharge_total + "</td>";
            ams_html_target += "<td>" + ams_price_total + "</td>";
            ams_html_target += "</tr>";
            string ams_html_source = ams_html_pdf.Replace("{{ams_html_target}}", ams_html_target);
            ams_html_source = ams_html_source.Replace("{{ams_report_name}}", ams_report_name).Replace("{{ams_filename}}", ams_filename).Replace("{{ams_report_date}}", ams_report_date).Replace("{{ams_rez_count}}", ams_rez_count.ToString()).Replace("{{ams_ticket_count}}", ams_ticket_count.ToString());

            return ams_html_source;
        }
    }
}
