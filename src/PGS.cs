/*
 * Drives an embedded browser through an agency web portal's pages and gathers ticket and
 * reservation data into the owning Form1. Each page load is passed to NewPage. It maps the page
 * path to a Stage number, and ProcessPage then acts on that stage: it fills the login form, sets
 * the report date and searches, opens the sales report, turns the report rows into FRM.TicketList,
 * and then visits each reservation page to build Rezervasyon records. Most stages end by
 * navigating, so the next page load triggers the next step. The same Form1 fields (TicketList,
 * CurrentTicket, RezCount, inAction) are read and advanced across calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Globalization;


namespace VelvoDor
{
    public class PGS
    {
        /// <summary>
        /// Set only by NewPage and read by ProcessPage. The previous value matters: the summary
        /// page's meaning depends on whether the member-entry page came just before it.
        /// </summary>
        private int Stage; //-1-Error, 0-Login, 1-memberEntry, 2-reportSearch, 3-summarytable, 4-salesReport, 5-Rezervasyon, 6-ticketPrint, 7-contactsChange.

        /// <summary>
        /// Must be set through init before the first NewPage call, because ProcessPage reads
        /// wb.Document on every call.
        /// </summary>
        private WebBrowser wb;
        /// <summary>
        /// Refreshed from wb.Document at the start of each ProcessPage call, so it always refers to
        /// the page being processed.
        /// </summary>
        private HtmlDocument wbDoc;
        /// <summary>
        /// Shared state sink: ticket lists, counters, status display and language strings all live
        /// on this form.
        /// </summary>
        private Form1 FRM;

        private List<string> salesReports = new List<string>();

        /// <summary>
        /// Only stores the form; the browser is supplied separately through init.
        /// </summary>
        public PGS(Form1 frm1)
        {
            FRM = frm1;
        }

        public void init(WebBrowser wb1)
        {
            wb = wb1;
        }

        
        /// <summary>
        /// Called with the address of each loaded page. It picks the stage from the path alone,
        /// ignoring the query string, and then runs that stage's handling at once.
        /// </summary>
        public void NewPage(string url)
        {
            Uri page = new Uri(url);

            switch (page.LocalPath)
            {
                case "/Error.jsp":
                    Stage = -1; //Error Screen
                    break;
                case "/MemberRezvEntry.jsp":
                    Stage = 1;
                    break;
                case "/AllSalesRepSum.jsp":
                    // The summary page is reached twice. Coming from member entry (Stage 1) it is
                    // the empty search form (2). Any other arrival is taken as the search result
                    // (3), which needs a report link clicked.
                    Stage = (Stage == 1) ? 2 : 3;
                    break;
                case "/AllSalesRep.jsp":
                    Stage = 4;
                    break;
                case "/RezvEdit.jsp":
                    Stage = 5;
                    break;
                case "/TicketPrint.jsp":
                    Stage = 6;
                    break;
                case "/RezvContactsChange.jsp":
                    Stage = 7;
                    break;
                // Any unknown path, including the login page, is treated as the login step.
                default:
                    Stage = 0;
                    break;
            }
            ProcessPage();
        }

        /// <summary>
        /// Replaces the page's window.alert with a function that returns false, by evaluating
        /// script in the page, so page alerts produce no dialog box.
        /// </summary>
        private void InjectAlertBlocker()
        {
            string alertBlocker = "window.alert = function () { return false;}";
            wbDoc.InvokeScript("eval", new object[] { alertBlocker });
        }

        /// <summary>
        /// Runs the step for the current Stage against the freshly loaded document. Steps that
        /// navigate hand control to the next NewPage call; steps that stop call FRM.Finish.
        /// </summary>
        private void ProcessPage()
        {
            wbDoc = wb.Document;
            switch (Stage)
            {
                case -1:
                    FRM.ConnectionStatus(Form1.ConnStatus.StatError_);
                    HtmlElement warning_node = null;
                    // The error text is located from the exclamation image: its nearest TABLE
                    // ancestor holds the message cells.
                    var imgElements = wbDoc.GetElementsByTagName("img");
                    var errorInfo = "";
                    try
                    {
                        foreach (HtmlElement elm in imgElements)
                        {
                            if (elm.GetAttribute("src").Contains("exclamation.gif"))
                            {
                                warning_node = elm.Parent;

                                while (warning_node.TagName.ToUpper() != "TABLE") warning_node = warning_node.Parent;

                                break;
                            }
                        }

                        // If no exclamation image was found, warning_node is still null here. The
                        // exception is then caught below, errorInfo stays empty, and the run ends
                        // through the else branch.
                        foreach(HtmlElement elm in warning_node.GetElementsByTagName("td")) {
                            // Only the warning cell without an image counts as message text; the
                            // cell holding the icon itself is skipped.
                            if(elm.GetAttribute("classname") == "warning" && elm.GetElementsByTagName("img").Count == 0)
                            {
                                errorInfo = elm.InnerText.Trim();
                            }
                            else if(elm.InnerHtml.Contains("Error Code\\Hata Kodu:"))
                            {
                                string errorCode = elm.GetElementsByTagName("b")[0].InnerText.Trim();
                            }
                        }
                    }
                    catch(Exception e) {}

                    // A permission message is treated as specific to one reservation. The user is
                    // shown the PNR, the ticket is skipped and the run carries on; any other error
                    // ends the run.
                    if (errorInfo.Contains("yetkiniz bulunmamaktadır"))
                    {
                        MessageBox.Show(errorInfo + "\n\n" + FRM.lang.fetch_status_err_retry + "\nPNR: " + FRM.TicketList[FRM.CurrentTicket].pnr);
                        FRM.CurrentTicket++;
                        // Navigation continues only if FRM.inAction is still set after NextRez;
                        // otherwise the run stops here with no further page load.
                        FRM.NextRez();
                        if (FRM.inAction)
                             wb.Navigate(FRM.TicketList[FRM.CurrentTicket].url);
                    }
                    else
                    {
                        FRM.ConnectionStatus(Form1.ConnStatus.StatError_);
                        FRM.Finish();
                    }

                break;
                case 0:

                    FRM.ConnectionStatus(Form1.ConnStatus.Login_);

                    // Takes the first element named form1 and checks its name again before filling
                    // it; a missing element throws outside the try.
                    HtmlElement inputWrapper = wbDoc.All.GetElementsByName("form1")[0];
                            if (inputWrapper.Name.ToLower() == "form1")
                            {
                                try
                                {
                                    HtmlElement loginbtn = wbDoc.GetElementById("clickedButton");
                                    // Marks the login button in the hidden clickedButton field
                                    // before the page's logon script is run.
                                    loginbtn.SetAttribute("value", "loginBtn");
                                    inputWrapper.Focus();
                                    HtmlElement username = inputWrapper.All.GetElementsByName("USERNAME")[0];
                                    username.Focus();
                                    username.SetAttribute("value", FRM.Aktarma.giris_kullanici_adi);
                                    // Each field is set and then the page's own script is invoked,
                                    // with a 500 ms pause between steps, in the order: user name,
                                    // getSrCode, password, logon, agent id in OTP_INPUT, logon
                                    // again.
                                    wb.Document.InvokeScript("execScript", new object[] { "getSrCode()", "JavaScript" });
                                    System.Threading.Thread.Sleep(500);
                                    HtmlElement pass = inputWrapper.All.GetElementsByName("PASSWORD")[0];
                                    pass.SetAttribute("value", FRM.Aktarma.giris_kullanici_sifre);
                                    wb.Document.InvokeScript("execScript", new object[] { "logon()", "JavaScript" });
                                    System.Threading.Thread.Sleep(500);
                                    HtmlElement agentid = inputWrapper.All.GetElementsByName("OTP_INPUT")[0];
                                    agentid.SetAttribute("value", FRM.Aktarma.giris_agent_id);
                                    wb.Document.InvokeScript("execScript", new object[] { "logon()", "JavaScript" });
                                    System.Threading.Thread.Sleep(500);
                                    // After the login attempt the browser goes straight to the
                                    // member entry page. Any failure while filling the form is
                                    // swallowed, leaving the browser on the current page.
                                    wb.Navigate("https://agency.flypgs.com/MemberRezvEntry.jsp");
                                }
                                catch (Exception e)
                                {

                                }
                            }
                    break;
                case 1:
                    FRM.ConnectionStatus(Form1.ConnStatus.GenBookList_);
                    // Member entry only moves on to the summary page. The resetErrors query is
                    // part of the address, but NewPage looks at the path alone, so the next step
                    // is Stage 2.
                    wb.Navigate("https://agency.flypgs.com/AllSalesRepSum.jsp?resetErrors=T");

                    break;
                case 2:
                    FRM.ConnectionStatus(Form1.ConnStatus.GenInvList_);

                    var inputElements = wbDoc.Body.Document.GetElementsByTagName("input");

                    HtmlElement dateElmFrom = inputElements.GetElementsByName("DBDATE")[0];
                    HtmlElement dateElmTo = inputElements.GetElementsByName("DBDATE_END")[0];

                    // Both the start and end date get the same value, so the search covers a
                    // single day, FRM.Aktarma.str_tarih.
                    dateElmFrom.SetAttribute("value", FRM.Aktarma.str_tarih);
                    dateElmTo.SetAttribute("value", FRM.Aktarma.str_tarih);

                    // Runs the page's search script; the resulting reload arrives as Stage 3
                    // because Stage is now 2.
                    wbDoc.InvokeScript("search");
                    break;
                case 3:

                    bool clickme = false;
                    var divs = wbDoc.GetElementsByTagName("div");

                    foreach (HtmlElement divElm in divs)
                    {
                        // Picks the innermost div that carries a displayReport reference: its own
                        // markup has it but its children do not, so an outer wrapper is not
                        // clicked by mistake.
                        if (divElm.OuterHtml.Contains("displayReport") && !divElm.InnerHtml.Contains("displayReport"))
                        {
                            divElm.InvokeMember("click");
                            clickme = true;
                            break;
                        }
                    }

                    // No report link means the search gave nothing to open, so the run ends with
                    // the invoice-list error status.
                    if (!clickme)
                    {
                        FRM.ConnectionStatus(Form1.ConnStatus.ErrInvList_);
                        FRM.Finish();

                    }

                    break;
                // Reads the detailed sales report. Each link to a reservation edit page marks one
                // ticket row, and the row after it holds the passenger text.
                case 4:

                    HtmlElement formname = wbDoc.All["form1"];
                    HtmlElementCollection refs = formname.GetElementsByTagName("a");
                    string link = "";
                    Form1.Ticket_Struct temp_ticket = new Form1.Ticket_Struct();

                    List<string[]> tempTicketList = new List<string[]>();

                    foreach (HtmlElement elm in refs)
                    {
                        link = elm.GetAttribute("href");
                        if (link.Contains("RezvEdit.jsp?"))
                        {
                            temp_ticket = new Form1.Ticket_Struct();

                            temp_ticket.pnr = elm.InnerText;
                            temp_ticket.url = link;

                            // The link sits in a cell, so two Parent steps reach its table row;
                            // the next sibling row holds that ticket's passenger details.
                            HtmlElement ticketRow = elm.Parent.Parent;
                            HtmlElement passengerRow = elm.Parent.Parent.NextSibling;




                            HtmlElementCollection cells = ticketRow.GetElementsByTagName("td");

                            // Cell positions are fixed: 3 is the ticket number, 4 plus 13 the
                            // fare, 5 to 8 the taxes, 12 the surcharge, 15 the total. If an amount
                            // cannot be read, the matching field is taken as zero.
                            temp_ticket.biletno = cells[3].InnerText;

                            try
                            {
                                //Split strings if necessary
                                if (temp_ticket.biletno.Contains("("))
                                {
                                    // Ticket numbers containing a parenthesis are reduced through
                                    // FRM.ParseParantez; if that throws, the raw cell text is
                                    // kept.
                                    temp_ticket.biletno = FRM.ParseParantez(temp_ticket.biletno);
                                }
                            }
                            catch (Exception e) { }

                            try
                            {
                                temp_ticket.ucret = FRM.EvalPriceExp(cells[4].InnerText.Trim() + "\n" + cells[13].InnerText.Trim());
                            }
                            catch (Exception e) { temp_ticket.ucret = "0.00"; }

                            try
                            {
                                temp_ticket.vergi = FRM.EvalPriceExp(
                                                        cells[5].InnerText.Trim() + "\n" +  cells[6].InnerText.Trim() + "\n" +
                                                        cells[7].InnerText.Trim() + "\n" + cells[8].InnerText.Trim());

                            }
                            catch (Exception e) { temp_ticket.vergi = "0.00"; }
                            
                            try
                            {
                                temp_ticket.surcharge = FRM.EvalPriceExp(
                                                        cells[12].InnerText.Trim());
                            }
                            catch (Exception e) { temp_ticket.surcharge = "0.00"; }

                            try
                            {
                                temp_ticket.fiyat = FRM.EvalPriceExp(cells[15].InnerText);
                            }
                            catch (Exception e) { temp_ticket.fiyat = "0.00"; }


                            // The four fields are cleared first, so a parse failure leaves empty
                            // strings behind rather than unset fields.
                            try
                            {
                                temp_ticket.satis_yeri = "";
                                temp_ticket.ad = "";
                                temp_ticket.soyad = "";
                                temp_ticket.cinsiyet = "";

                                // The passenger text is split on colons. Part 0 is the sales
                                // location and part 2 holds the name, which is split again on a
                                // backslash.
                                string[] parts = passengerRow.InnerText.Split(':'); // satis yeri bilet turu tarih cinsiyet - unvan
                                temp_ticket.satis_yeri = parts[0].Trim();
                                string[] parts2 = parts[2].Split('\\'); // ad soyad cinsiyet
                                // The first word is the surname and the rest are given names. For
                                // example "SURNAME GIVEN1 GIVEN2" gives soyad "SURNAME" and ad
                                // "GIVEN1 GIVEN2". The gender is the text after the backslash.
                                string[] parts3 = parts2[0].Trim().Split(' ');
                                for (int i = 1; i < parts3.Length; i++)
                                {
                                    temp_ticket.ad += parts3[i] + " ";
                                }
                                temp_ticket.ad = temp_ticket.ad.Trim();
                                temp_ticket.soyad = parts3[0];
                                temp_ticket.cinsiyet = parts2[1];
                            }
                            catch (Exception e) { }


                            // Rows are kept as string arrays so duplicates can be merged by index.
                            // Index 2 is the ticket number, and indexes 6 to 9 hold the fare, tax,
                            // surcharge and total.
                            string[] temp_item = new string[10];
                            temp_item[0] = temp_ticket.url;
                            temp_item[1] = temp_ticket.pnr;
                            temp_item[2] = temp_ticket.biletno;
                            temp_item[3] = temp_ticket.ad;
                            temp_item[4] = temp_ticket.soyad;
                            temp_item[5] = temp_ticket.cinsiyet;
                            temp_item[6] = temp_ticket.ucret;
                            temp_item[7] = temp_ticket.vergi;
                            temp_item[8] = temp_ticket.surcharge;
                            temp_item[9] = temp_ticket.fiyat;
                            tempTicketList.Add(temp_item);
                        }
                    }

                    List<string[]> outputList = new List<string[]>();

                    bool recalc = false;

                    // Rows sharing a ticket number are folded into the first one. Item is the same
                    // array as tempTicketList[0], so the sums change it in place. A pass that
                    // merges anything sets recalc and repeats with the same item. Only a pass with
                    // no merges moves it to outputList. For example, two rows for ticket 123 with
                    // totals "150.00" and "-150.00" merge into one row with total "0.00".
                    while (tempTicketList.Count() > 0)
                    {
                        recalc = false;
                        //FIRST ITEM IN LIST
                        string[] item = tempTicketList[0];

                        for (int x = 0; x < tempTicketList.Count(); x++)
                        {
                            // The x != 0 check keeps the item from matching itself.
                            if(item[2] == tempTicketList[x][2] && x != 0)
                            {
                                // Amounts are parsed as float and written back with two decimals;
                                // the url, PNR and names of the first row are kept.
                                item[6] = (float.Parse(item[6]) + float.Parse(tempTicketList[x][6])).ToString("0.00");
                                item[7] = (float.Parse(item[7]) + float.Parse(tempTicketList[x][7])).ToString("0.00");
                                item[8] = (float.Parse(item[8]) + float.Parse(tempTicketList[x][8])).ToString("0.00");
                                item[9] = (float.Parse(item[9]) + float.Parse(tempTicketList[x][9])).ToString("0.00");


                                tempTicketList.RemoveAt(x);
                                recalc = true;
                            }
                        }

                        if (!recalc && tempTicketList.Count() > 0)
                        {
                            outputList.Add(item);
                            tempTicketList.RemoveAt(0);
                        }
                    }

                    // Converts the merged rows back into Ticket_Struct values and appends them to
                    // FRM.TicketList in report order.
                    for (int i = 0; i < outputList.Count(); i++)
                    {
                        Form1.Ticket_Struct ticket = new Form1.Ticket_Struct();

                        ticket.url = outputList[i][0];
                        ticket.pnr = outputList[i][1];
                        ticket.biletno = outputList[i][2];
                        ticket.ad = outputList[i][3];
                        ticket.soyad = outputList[i][4];
                        ticket.cinsiyet = outputList[i][5];
                        ticket.ucret = outputList[i][6];
                        ticket.vergi = outputList[i][7];
                        ticket.surcharge = outputList[i][8];
                        ticket.fiyat = outputList[i][9];

                        // Tickets with a zero total are dropped. RezCount goes up for the first
                        // ticket and when the PNR differs from the previously added ticket, so it
                        // counts reservations on the assumption that tickets of one PNR are
                        // adjacent.
                        if(float.Parse(ticket.fiyat) != 0)
                        {
                            try
                            {
                                if (FRM.TicketList.Count == 0 || FRM.TicketList[FRM.TicketList.Count - 1].pnr != ticket.pnr)
                                {
                                    FRM.RezCount++;
                                }
                            }
                            catch (Exception e)
                            {
                                // The Count check guards the index, so this path is reached
                                // only if the comparison throws.
                                FRM.RezCount++;
                            }
                            FRM.TicketList.Add(ticket);
                        }
                    }

                    // A PNR typed into the form narrows the list to that reservation. This
                    // replaces the count built above: RezCount ends up as 1 if any ticket matched,
                    // or 0 with an empty list, which leads to the error branch below.
                    if (FRM.textPNR.Text.Trim() != "")
                    {
                        getsinglePNR_Tickets(FRM.textPNR.Text.Trim());
                    }

                    if (FRM.TicketList.Count > 0)
                    {

                        FRM.ConnectionStatus(Form1.ConnStatus.InitGetRez_); //TOTAL Tickets
                        FRM.toolStripStatusLabel1.Text = FRM.TicketList.Count.ToString() + " " + FRM.lang.fetch_info_res_count2;

                        // Processing of reservations starts at FRM.CurrentTicket; each reservation
                        // page is opened from the ticket's own edit link.
                        FRM.NextRez();

                        if (FRM.inAction)
                            wb.Navigate(FRM.TicketList[FRM.CurrentTicket].url);
                    }
                    else
                    {
                        FRM.ConnectionStatus(Form1.ConnStatus.ErrInvList_);
                        FRM.Finish();
                    }
                break;
                // Handles one reservation page. It gathers all adjacent tickets of the current PNR
                // as passengers, plus the flights and the agency contact, and then moves to the
                // next reservation.
                case 5:
                    FRM.ConnectionStatus(Form1.ConnStatus.ProrezInvent_);
                    Form1.Rezervasyon rez = new Form1.Rezervasyon();

                    HtmlElement form1 = wbDoc.All["form1"];

                    // When the page text holds either of these PNR phrases, only the current
                    // ticket entry is removed and no reservation is recorded. CurrentTicket stays
                    // put, so it now points at the next ticket.
                    if (wbDoc.Body.InnerText.Contains("Opsiyonlu PNR") || wbDoc.Body.InnerText.Contains("İptal Edilmiş PNR"))
                    {
                        FRM.TicketList.RemoveAt(FRM.CurrentTicket);
                        FRM.NextRez();

                        if (FRM.inAction)
                            wb.Navigate(FRM.TicketList[FRM.CurrentTicket].url);
                    }
                    else
                    {
                        rez.pnr = FRM.TicketList[FRM.CurrentTicket].pnr;
                        rez.satis_yeri = FRM.TicketList[FRM.CurrentTicket].satis_yeri;
                        rez.url = FRM.TicketList[FRM.CurrentTicket].url;

                        try
                        {
                            // Adds the current ticket as a passenger and advances while the next
                            // ticket has the same PNR. For example, PNRs [A, A, B] with
                            // CurrentTicket 0 give two passengers and leave CurrentTicket at 2,
                            // the first ticket of B.
                            do
                            {
                                Form1.Yolcu_Struct yolcu = new Form1.Yolcu_Struct();
                                yolcu.status = FRM.TicketList[FRM.CurrentTicket].status;
                                yolcu.bilet_no = FRM.TicketList[FRM.CurrentTicket].biletno;
                                yolcu.ucret = FRM.TicketList[FRM.CurrentTicket].ucret;
                                yolcu.vergi = FRM.TicketList[FRM.CurrentTicket].vergi;
                                yolcu.surcharge = FRM.TicketList[FRM.CurrentTicket].surcharge;
                                yolcu.fiyat = FRM.TicketList[FRM.CurrentTicket].fiyat;
                                yolcu.ad = FRM.TicketList[FRM.CurrentTicket].ad;
                                yolcu.soyad = FRM.TicketList[FRM.CurrentTicket].soyad;
                                yolcu.cinsiyet = FRM.ConvertGender(FRM.TicketList[FRM.CurrentTicket].cinsiyet);
                                rez.yolcular.Add(yolcu);
                                FRM.CurrentTicket++;
                            } while (FRM.CurrentTicket < FRM.TicketList.Count && FRM.TicketList[FRM.CurrentTicket].pnr == FRM.TicketList[FRM.CurrentTicket - 1].pnr);
                        }

                        catch (Exception e) { }



                        try
                        {
                            // The flight table is found as the nearest TABLE ancestor of the
                            // SEGISN1 field; Closest compares tag names exactly, so the upper-case
                            // name is passed.
                            HtmlElement table = Closest(form1.All["SEGISN1"], "TABLE"); //ucus bilgilerinin yazdigi tabloyu aliyoruz...

                            if (table != null)
                            {
                                foreach (HtmlElement tr in table.GetElementsByTagName("tr"))
                                {
                                    string trClass = tr.GetAttribute("classname");
                                    // Only rows with one of these three row classes and more than
                                    // five cells are read as flight segments.
                                    if (trClass.Contains("oddRowBlack") || trClass.Contains("lightRow") || trClass.Contains("advicePositive"))
                                    {
                                        HtmlElementCollection tds = tr.GetElementsByTagName("td");
                                        if (tds.Count > 5)
                                        {
                                            Form1.Ucus_Struct ucus = new Form1.Ucus_Struct();
                                            ucus.ucus_no = tds[1].InnerText;
                                            try
                                            {
                                                // The second span holds the date in dd/MM/yy. For
                                                // example "05/03/24" becomes "05.03.2024". If it
                                                // does not parse, tarih is left unset and the rest
                                                // of the row is still read.
                                                ucus.tarih = DateTime.ParseExact(tds[2].GetElementsByTagName("span")[1].InnerText, "dd/MM/yy", CultureInfo.InvariantCulture).ToString("dd.MM.yyyy");
                                            }
                                            catch (Exception e) { }
                                            ucus.kalkis_yeri = tds[5].GetElementsByTagName("span")[1].InnerText;
                                            ucus.varis_yeri = tds[7].GetElementsByTagName("span")[1].InnerText;
                                            ucus.kalkis_saati = tds[3].GetElementsByTagName("span")[1].InnerText;
                                            // The arrival cell's text is cut at the first slash,
                                            // and only the part before it is kept.
                                            ucus.varis_saati = tds[4].GetElementsByTagName("span")[1].InnerText.Split('/')[0];
                                            rez.ucuslar.Add(ucus);
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception e) { }


                        Form1.Acente_Struct acente = new Form1.Acente_Struct();
                        try
                        {
                            // get sales office
                            foreach (HtmlElement item in wbDoc.All["form1"].GetElementsByTagName("span"))
                            {
                                // The span with class pnr-text that mentions the sales office
                                // holds it in its first inner span. Its parent's spans at
                                // positions 3, 5 and 9 give the agency name, phone and email. This
                                // replaces the sales location taken from the ticket row.
                                if (item.GetAttribute("className").Equals("pnr-text") && item.InnerText.Contains("Satiş Yeri"))
                                {
                                    rez.satis_yeri = item.GetElementsByTagName("span")[0].InnerText;
                                    acente.email = item.Parent.GetElementsByTagName("span")[9].InnerText;
                                    acente.ad = item.Parent.GetElementsByTagName("span")[3].InnerText;
                                    acente.telefon = item.Parent.GetElementsByTagName("span")[5].InnerText;
                                }
                            }
                        }
                        catch (Exception e) { }

                        rez.acente = acente;

                        // The reservation is stored on the form and also passed to AddReztoList;
                        // CurrentRez counts reservations recorded so far.
                        FRM.Rezervasyonlar.Add(rez);

                        FRM.AddReztoList(rez);


                        FRM.CurrentRez++;

                        FRM.NextRez();

                        // CurrentTicket was already moved past this PNR by the loop above, so this
                        // opens the next reservation's page.
                        if (FRM.inAction)
                            wb.Navigate(FRM.TicketList[FRM.CurrentTicket].url);


                    }


                    break;
                // Ticket print and contact-change pages need no action here.
                case 6:
                    break;
                case 7:
                    break;
                default:
                    Stage = 0;
                    break;
            }
        }

        /// <summary>
        /// Walks from el up through its parents and returns the first element, el itself included,
        /// whose tag name equals elmTag exactly. It returns null if none matches or el is null.
        /// </summary>
        private HtmlElement Closest(HtmlElement el, string elmTag)
        {
            while (el != null) { if (el.TagName == elmTag) return el; el = el.Parent; };

            return null;
        }
        /// <summary>
        /// Scans every element of the current document in order and returns the first one after elm
        /// whose tag name equals elmTag. It returns null if elm is not found or nothing later
        /// matches.
        /// </summary>
        private HtmlElement NextElement(HtmlElement elm, string elmTag)
        {
            bool matchFound = false;
            for (int index = 0; index < wbDoc.All.Count; index++)
            {
                if (matchFound)
                {
                    if (wbDoc.All[index].TagName == elmTag)
                    {
                        return wbDoc.All[index];
                    }
                    continue;
                }
                if (wbDoc.All[index].Equals(elm))
                {
                    matchFound = true;
                }
            }
            return null;
        }


        /// <summary>
        /// Keeps only the tickets of the given PNR, using FRM.tempTicketList as scratch space,
        /// which is emptied again afterwards. RezCount ends up as 1, the one reservation kept,
        /// when any ticket matched.
        /// </summary>
        private void getsinglePNR_Tickets(string pnr_text)
        {
            // RezCount is reset first, so it stays 0 when no ticket has the given PNR.
            FRM.tempTicketList.Clear();
            FRM.RezCount = 0;
            foreach (Form1.Ticket_Struct item in FRM.TicketList)
            {
                if (item.pnr == pnr_text)
                {
                    FRM.RezCount = 1;
                    FRM.tempTicketList.Add(item);
                }
            }

            // The list is cleared and refilled rather than replaced, so FRM.TicketList keeps
            // referring to the same list object.
            FRM.TicketList.Clear();
            FRM.TicketList.AddRange(FRM.tempTicketList);
            FRM.tempTicketList.Clear();
        }
        

    }
}
