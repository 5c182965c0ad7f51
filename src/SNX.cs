/*
 * Drives a WebBrowser control through a booking portal's pages as a state machine. NewPage reads
 * the loaded page's body data-view attribute to set Stage, then ProcessPage acts on that page by
 * filling fields, clicking elements or running script that submits a form, which loads the next
 * page. The path runs login, dashboard, booking list, invoice search, invoice summary, then one
 * details page per entry in viewDetails; their rows pile up in BigTable until the last page, when
 * rows are merged per ticket number and copied into the owning form's TicketList. Each PNR in that
 * list is then opened through a hidden form copied from the booking-list page, and its passengers,
 * flights and sales info become a reservation added to the form. Stage, NavPNR, the counters and
 * the two form-HTML strings carry state from one page load to the next, and init must run before
 * the first NewPage because wb is set only there.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;

namespace VelvoDor
{
    public class SNX
    {
        /// <summary>
        /// Current step of the page chain: -1 after a failed login, 0 on the login page, 1 to 6 for
        /// the data-view values matched in NewPage.
        /// </summary>
        private int Stage = 0;
        /// <summary>
        /// PNR to look up on the next booking-list page; while non-empty, case 2 opens that PNR
        /// instead of heading to the invoice report. Set only by PNRNav.
        /// </summary>
        string NavPNR = "";
        System.Windows.Forms.WebBrowser wb;
        HtmlDocument wbDoc;
        Form1 FRM;
        /// <summary>
        /// Index into viewDetails of the details page now being read; case 5 advances it after each
        /// page until it reaches the last entry.
        /// </summary>
        int invoiceReportNo = 0;
        /// <summary>
        /// Lets case 4 read the summary table only once; any later summary page load is logged and
        /// ignored.
        /// </summary>
        int count_invoice_report = 0;
        /// <summary>
        /// Lets case 3 run the date search only once; a second load of the search page calls the
        /// page's bookingList script instead.
        /// </summary>
        int count_invoice_search = 0;
        /// <summary>
        /// Hidden-form markup built in case 2 from the booking-list page and reused for every PNR
        /// opened by InsertSubmitFormViewPNR.
        /// </summary>
        string viewPnrFormHtml = "";
        /// <summary>
        /// Hidden-form markup built in case 4 from the summary page and reused for every details
        /// page posted by InsertSubmitFormViewReportDetails.
        /// </summary>
        string reportDetailsFormHtml = "";
        /// <summary>
        /// One entry per invoicedetails link on the summary page, each holding the four values
        /// parsed from its onclick text, in page order.
        /// </summary>
        List<string[]> viewDetails = new List<string[]>();
        /// <summary>
        /// Ticket rows of eleven strings gathered from all details pages: 0 is the PNR, 1 the
        /// ticket number, 2 and 3 the name parts, 4 to 7 amounts, 8 the sale point, 9 the segment
        /// text, 10 the bag column.
        /// </summary>
        List<string[]> BigTable = new List<string[]>();

        public SNX(Form1 frm1)
        {
            FRM = frm1;
        }

        /// <summary>
        /// Must be called before any NewPage, which reads wb.Document straight away.
        /// </summary>
        public void init(System.Windows.Forms.WebBrowser wb1)
        {
            wb = wb1;
        }

        /// <summary>
        /// Writes the markup to html_dump\&lt;filename&gt;.txt under the current directory,
        /// replacing any existing file; File.WriteAllText throws if that folder does not exist.
        /// </summary>
        private void dump_hml(string filename, string html)
        {
            System.IO.File.WriteAllText(@"html_dump\" + filename + ".txt", html);
        }

        /// <summary>
        /// Maps the loaded page to a Stage and runs ProcessPage for it. An error title (portal
        /// error report, HTTP 400 or 502) clears the site's cookies, shows the connection-error
        /// text and calls Finish.
        /// </summary>
        public void NewPage(string url)
        {
            Uri uri = new Uri(url);
            bool doWork = true;
            Console.WriteLine(uri.PathAndQuery);
            string titleBody = wb.Document.Title;
            if (titleBody == "PCI - Error report" || titleBody.Contains("HTTP 400") || titleBody.Contains("502: Bad gateway"))
            {
                Console.WriteLine("Navigation Error");
                try { FRM.ClearCookies("sunexpress.com"); }
                catch (Exception) { }
                FRM.ConnectionStatus(Form1.ConnStatus.StatError_);
                FRM.toolStripStatusLabel1.Text = FRM.lang.internet_connection_error;
                FRM.Finish();
            }
            // The body's data-view attribute names the page type; a value not listed below leaves
            // Stage as it is and does nothing.
            string dataView = wb.Document.Body.GetAttribute("data-view");
            Console.WriteLine("\n\n--------------dataview:" + dataView);

            switch (dataView)
            {
                case "login":
                    // Stage above 4 means the run already reached details or PNR pages, so a login
                    // page now is not filled in again, though Stage is still reset. Example: Stage
                    // 6, login page loads, Stage becomes 0 and ProcessPage is skipped.
                    if (Stage > 4)
                        doWork = false;
                    // A login.failed query marks a rejected login; ProcessPage then reports the
                    // error and finishes.
                    Stage = (uri.Query.Contains("login.failed") ? -1 : 0);
                    break;
                case "dashboard":
                    Stage = 1; break;
                case "singlebookinglist":
                    Stage = 2; break;
                case "invoicereport":
                    Stage = 3; break;
                case "invoicereportsummary":
                    Stage = 4; break;
                case "invoicereportdetails":
                    Stage = 5; break;
                case "single-booking-lists-pnr":
                    Stage = 6; break;
                // The flights view keeps the previous Stage, so ProcessPage repeats that stage's
                // action on this page.
                case "flights":
                    break;
                default:
                    doWork = false; break;
            }
            if (doWork)
                ProcessPage();
        }

        /// <summary>
        /// Returns at once for an argument below 1; for any other value it waits 300 ms, pumping
        /// messages meanwhile.
        /// </summary>
        private void WaitNSeconds(int segundos)
        {
            if (segundos < 1) return;
            DateTime _desired = DateTime.Now.AddMilliseconds(300);
            while (DateTime.Now < _desired)
            {
                // DoEvents lets the UI and the browser keep handling messages during the busy
                // wait.
                System.Windows.Forms.Application.DoEvents();
            }
        }

        /// <summary>
        /// Builds script that sets actionName and _eventId on the page's first form and submits it;
        /// the two values are put between single quotes as given. Case 1 and case 2 build the same
        /// kind of script inline.
        /// </summary>
        private void JS_NAV(string actionName, string _eventId)
        {
            string JSCODE = @"(function(){ // bookingList
                                    document.forms[0].actionName.value = '" + actionName + @"';
                                    var single = document.forms[0]._eventId.value = '" + _eventId + @"';
                                    document.forms[0].submit();
                                })()";
            // execScript takes the script text and its language name, here JavaScript.
            wb.Document.InvokeScript("execScript", new Object[]{ JSCODE, "JavaScript" });
        }

        /// <summary>
        /// Acts on the current page according to Stage. Most branches end by submitting a form or
        /// clicking, so the next page load calls NewPage again and the chain goes on; error
        /// branches call Finish instead.
        /// </summary>
        private void ProcessPage()
        {
            // Cached so the helpers (NextElement, the form builders and the form inserters) all
            // work on this same page.
            wbDoc = wb.Document;

            switch (Stage)
            {
                #region Case -1
                case -1:
                    FRM.ConnectionStatus(Form1.ConnStatus.StatError_);
                    FRM.Finish();
                    break;
                #endregion

                #region Case 0
                // Fills the three login fields from FRM.Aktarma and submits loginForm by script.
                // If an element is missing, the exception is swallowed and the page is left as it
                // is.
                case 0:
                    FRM.ConnectionStatus(Form1.ConnStatus.Login_);
                    try
                    {
                        wbDoc.GetElementById("login-agency-code").SetAttribute("value", FRM.Aktarma.giris_kullanici_adi);
                        wbDoc.GetElementById("login-agency-id").SetAttribute("value", FRM.Aktarma.giris_agent_id);
                        wbDoc.GetElementById("login-password").SetAttribute("value", FRM.Aktarma.giris_kullanici_sifre);
                        object[] Parameter = { "document.loginForm.submit();", "JavaScript" };
                        wbDoc.InvokeScript("execScript", Parameter);
                    }
                    catch (Exception) { }
                    break;
                #endregion

                #region Case 1
                //Successfully logged in -> navigate to booking list
                case 1:
                    FRM.ConnectionStatus(Form1.ConnStatus.GenBookList_);
                    Console.WriteLine("\ncase 1 loggedIn! -> navigate to bookingList...");
                    // Short pause on the dashboard before posting the booking-list action.
                    WaitNSeconds(2);
                    // Posting actionName singleBooking with event singlebooking on the first form
                    // leads to the booking list, handled as case 2.
                    string JSCODE = @"(function(){ // bookingList
                                    document.forms[0].actionName.value = 'singleBooking';
                                    var single = document.forms[0]._eventId.value = 'singlebooking';
                                    document.forms[0].submit();
                                })()";
                    wb.Document.InvokeScript("execScript", new Object[]{ JSCODE, "JavaScript" });
                    break;
                #endregion

                #region Case 2
                //BookingList Page -> open the PNR, or navigate to the invoice report
                case 2:

                    // With NavPNR set, each PNR takes two booking-list loads: the first types the
                    // PNR into bl-pnr-number and clicks proceed; the reloaded page then has a
                    // viewPnr element, which is clicked to open the PNR page (case 6).
                    HtmlElement viewPnrElement = wbDoc.GetElementById("viewPnr");
                    if (NavPNR != "")
                    {
                        if (viewPnrElement != null)
                        {
                            wbDoc.GetElementById("viewPnr").InvokeMember("click");
                            break;
                        }
                        else
                        {
                            wbDoc.GetElementById("bl-pnr-number").SetAttribute("value", NavPNR);
                            wbDoc.GetElementById("proceed").InvokeMember("click");
                            break;
                        }
                    }

                    // First arrival with no PNR pending: the page's form inputs are captured for
                    // later PNR posts, then the invoice report action is posted.
                    CreateViewPnrForm();
                    string JSCODE1 = @"(function(){
                                    document.forms[0].actionName.value ='invoice';
		                            var single=document.forms[0]._eventId.value = 'createInvoiceReport';
		                            document.forms[0].submit();
                                })()";
                    wb.Document.InvokeScript("execScript", new Object[]{ JSCODE1, "JavaScript" });
                    break;
                #endregion

                #region Case 3
                case 3:
                    FRM.ConnectionStatus(Form1.ConnStatus.GenInvList_);
                    Console.WriteLine("\ncase 3 - searching sales report");
                    // The messages element carrying the portal's no-invoices text ends the run
                    // with the invoice-list error.
                    if (wbDoc.GetElementById("messages").InnerText.Contains("Es wurde keine Rechnungen für die Agentur gefunden."))
                    {
                        FRM.ConnectionStatus(Form1.ConnStatus.ErrInvList_);
                        FRM.Finish();
                        break;
                    }
                    // A second load of this page does not search again; it calls the page's
                    // bookingList function instead.
                    if (count_invoice_search > 0)
                    {
                        Console.WriteLine("invoice search EXCEEDED ");
                        wbDoc.InvokeScript("bookingList");
                        break;
                    }
                    count_invoice_search++;
                    // Start and end date are both str_tarih, so the search covers that single day.
                    wbDoc.GetElementById("ir-start-date").SetAttribute("value", FRM.Aktarma.str_tarih);
                    wbDoc.GetElementById("ir-end-date").SetAttribute("value", FRM.Aktarma.str_tarih);
                    // Clicks the first button inside search-form to run the search, which loads
                    // the summary page (case 4).
                    wbDoc.GetElementById("search-form").GetElementsByTagName("button")[0].InvokeMember("click");
                    break;
                #endregion

                #region Case 4
                //Satis Report Page -> Details Navigate
                case 4:
                    Console.WriteLine("\ncase 4 -Invoice Report Summary");
                    if (count_invoice_report > 0)
                    {
                        Console.WriteLine("EXCEEDED");
                        break;
                    }
                    count_invoice_report++;
                    // The summary rows are read from the first table inside the
                    // page-invoice-reporting-today-content container.
                    HtmlElement tbod = wbDoc.GetElementById("page-invoice-reporting-today-content").GetElementsByTagName("table")[0];
                    // The form is captured here, while this page is loaded, because case 5 posts
                    // it again from each details page.
                    CreateReportDetailsForm();
                    if(tbod != null)
                    {
                        // Only anchors whose id is invoicedetails count; their onclick text yields
                        // the four values that a details post needs.
                        foreach (HtmlElement elm in tbod.GetElementsByTagName("a"))
                        {
                            if (elm.GetAttribute("id") == "invoicedetails")
                            {
                                string jstr = getHtmlAttribute(elm.OuterHtml, "onclick");
                                viewDetails.Add(parseViewDetails(jstr));
                            }
                        }
                        
                        // Only the first details page is posted here; case 5 posts the rest one at
                        // a time through invoiceReportNo.
                        string[] vd = viewDetails[0];
                        InsertSubmitFormViewReportDetails("invoice", vd[0], vd[1], vd[2], vd[3]);
                    }
                    else
                    {
                        FRM.ConnectionStatus(Form1.ConnStatus.ErrInvList_);
                        FRM.Finish();
                    }
                    break;
                #endregion

                #region Case 5
                case 5:
                    Form1.Ticket_Struct ticketInfo = new Form1.Ticket_Struct();
                    bool validity = false;
                    List<string[]> newTable = new List<string[]>();
                    //Report Details Page -> Get Rezervasyon List
                    if (invoiceReportNo<viewDetails.Count ) {
                        HtmlElement reportTable = wbDoc.GetElementById("page-invoice-reporting-report-content").GetElementsByTagName("table")[0];
                        if (reportTable != null)
                        {
                            // Each tbody is taken as one ticket, and only its first row's cells
                            // are read.
                            foreach (HtmlElement tbodyElm in reportTable.GetElementsByTagName("tbody"))
                            {
                                HtmlElementCollection cols = tbodyElm.GetElementsByTagName("tr")[0].GetElementsByTagName("td");
                                validity = true;
                                string[] ticket = new string[11];
                                ticket[0] = cols[4].InnerText;
                                ticket[1] = cols[6].InnerText;
                                // The name cell is split on '/': the part after the slash goes to
                                // field 2, the part before it to field 3. Example "AAA/BBB" gives
                                // field 2 "BBB" and field 3 "AAA".
                                string[] isim_soyisim = cols[7].InnerText.Split('/');
                                ticket[2] = isim_soyisim[1];     //ad      
                                ticket[3] = isim_soyisim[0];     //soyad
                                // The three replaces swap commas and dots through a placeholder:
                                // "1,234.50" becomes "1*234.50", then "1*234,50", then "1.234,50".
                                ticket[4] = cols[9].InnerText.Replace(',', '*').Replace('.', ',').Replace('*', '.');     //ucret
                                // Field 5 is the sum of the two tax columns 10 and 11, for example
                                // 12.50 + 3.20 gives "15.7". The result is formatted with the
                                // current culture, and the merge below parses it again the same way.
                                ticket[5] = (float.Parse(cols[10].InnerText.Replace(',', '*').Replace('.', ',').Replace('*', '.')) + float.Parse(cols[11].InnerText.Replace(',', '*').Replace('.', ',').Replace('*', '.'))).ToString();  //vergi, ESD, airportdues      cols[10] & [11]
                                // Same comma and dot swap as field 4.
                                ticket[6] = cols[13].InnerText.Replace(',', '*').Replace('.', ',').Replace('*', '.');    //XPEN
                                ticket[7] = cols[15].InnerText.Replace(',', '*').Replace('.', ',').Replace('*', '.');    //fiyat
                                ticket[8] = cols[1].InnerText;  //satis yeri
                                // Segment text that case 6 passes to getFlightCodes2 to map flight
                                // numbers to airport codes.
                                ticket[9] = cols[23].InnerText;                //flugsegmente
                                ticket[10] = cols[12].InnerText;                //XBAG
                                newTable.Add(ticket); 
                            }
                        }
                        // Rows from this page join those of earlier details pages; the merge waits
                        // until the last page has been read.
                        BigTable.AddRange(newTable);    //add current tickets to sum
                    }
                    
                    // A details page that yields no rows ends the whole run with the invoice-list
                    // error, even after earlier pages were read.
                    if (!validity)
                    {
                        FRM.ConnectionStatus(Form1.ConnStatus.ErrInvList_);
                        FRM.Finish();
                    }
                    else
                    {
                        // On the last index all pages are in BigTable, so rows are merged and
                        // published; otherwise the next details page is posted.
                        if (invoiceReportNo== viewDetails.Count - 1) //all tickets gathered (and some redundant ones)
                        {
                            //Get Ticket No, name, surname,price, tax, pnr, and more information
                            BigTable = SortDataTable(BigTable, 0); //sort by pnr
                            List<string[]> distinctBigTable = new List<string[]>();
                            bool FLAG = false; //if redundant data found in BigTable
                            while (BigTable.Count() > 0)
                            {
                                FLAG = false;
                                string[] x = BigTable[0];
                                for (int i = 0; i < BigTable.Count(); i++)
                                {
                                    // A later row with the same ticket number is folded into x by
                                    // summing amount fields 4 to 7 and taken off the list; x is the
                                    // list's own first row, so the sums are written into that row in
                                    // place.
                                    if (x[1] == BigTable[i][1] && i != 0) //same ticket no?
                                    {
                                        x[4] = (float.Parse(x[4]) + float.Parse(BigTable[i][4])).ToString("0.00");
                                        x[5] = (float.Parse(x[5]) + float.Parse(BigTable[i][5])).ToString("0.00");
                                        x[6] = (float.Parse(x[6]) + float.Parse(BigTable[i][6])).ToString("0.00");
                                        x[7] = (float.Parse(x[7]) + float.Parse(BigTable[i][7])).ToString("0.00");
                                        // When all four sums are zero, as with a sale of 100 and a
                                        // refund of -100, both rows are dropped and the ticket is
                                        // left out. Row i is removed before row 0 because i is
                                        // above 0, so index i is still correct at that point.
                                        if (x[4] == "0.00" && x[5] == "0.00" && x[6] == "0.00" && x[7] == "0.00")
                                        {
                                            BigTable.RemoveAt(i);
                                            BigTable.RemoveAt(0);
                                            FLAG = true;
                                        }
                                        else
                                            BigTable.RemoveAt(i--);
                                    }
                                }
                                // x holds the merged totals and is still at index 0, so it is kept
                                // and then removed from the working list.
                                if (!FLAG && BigTable.Count() > 0)
                                {
                                    distinctBigTable.Add(x);
                                    BigTable.RemoveAt(0);
                                }
                            }
                            // BigTable is refilled with the merged rows.
                            BigTable.Clear();
                            BigTable.AddRange(distinctBigTable);
                            //Write to TicketList
                            for (int i = 0; i < BigTable.Count(); i++)
                            {
                                // Copies the merged row's fields into the ticket record; every
                                // ticket gets the Card status.
                                ticketInfo.pnr = BigTable[i][0]; 
                                ticketInfo.biletno = BigTable[i][1];
                                ticketInfo.status = Form1.TicketStatus.Card;
                                ticketInfo.ad = BigTable[i][2];
                                ticketInfo.soyad = BigTable[i][3];
                                ticketInfo.ucret = BigTable[i][4];
                                ticketInfo.vergi = BigTable[i][5];
                                ticketInfo.surcharge = BigTable[i][6];
                                ticketInfo.fiyat = BigTable[i][7];
                                ticketInfo.satis_yeri = BigTable[i][8];
                                ticketInfo.flugsegmente = BigTable[i][9];
                                ticketInfo.XBAG = BigTable[i][10];

                                try
                                {
                                    // RezCount grows only when this PNR differs from the last
                                    // listed ticket's, so, with the rows grouped, it counts
                                    // distinct PNRs. When TicketList is empty, the index -1 throws
                                    // and the catch counts the first reservation.
                                    if (FRM.TicketList[FRM.TicketList.Count - 1].pnr != ticketInfo.pnr) { FRM.RezCount++; }//tiket listesinde değilse
                                }
                                catch (Exception)
                                {
                                    FRM.RezCount++;
                                }
                                FRM.TicketList.Add(ticketInfo);
                            }
                            // A PNR typed in textPNR narrows the list to that PNR's tickets before
                            // the PNR pages are opened.
                            if (validity && FRM.textPNR.Text.Trim() != "")
                                getsinglePNR_Tickets(FRM.textPNR.Text.Trim());
                            // Starts the PNR pass by posting the view-PNR form for the ticket at
                            // FRM.CurrentTicket; each case 6 run then moves on to the next PNR.
                            if (FRM.TicketList.Count > 0)
                            {
                                FRM.ConnectionStatus(Form1.ConnStatus.InitGetRez_);
                                FRM.toolStripStatusLabel1.Text = FRM.TicketList.Count + " " + FRM.lang.fetch_info_res_count2;
                                FRM.NextRez();
                                InsertSubmitFormViewPNR(FRM.TicketList[FRM.CurrentTicket].pnr );
                            }
                            else
                            {
                                FRM.ConnectionStatus(Form1.ConnStatus.ErrInvList_);
                                FRM.Finish();
                            }
                        }
                        else
                        {
                            // Moves to the next summary entry and posts its details form; the page
                            // that loads comes back here as case 5.
                            invoiceReportNo++;
                            string[] vd = viewDetails[invoiceReportNo];
                            InsertSubmitFormViewReportDetails("invoice", vd[0], vd[1], vd[2], vd[3]);
                        }
                    }
                    break;
                #endregion

                #region Case 6
                case 6:
                    {
                        // Builds one reservation for the PNR of the ticket at FRM.CurrentTicket
                        // from the PNR page that has just loaded.
                        FRM.ConnectionStatus(Form1.ConnStatus.ProrezInvent_);
                        //Newly Create a Rezervasyon and fills with all necessary information like names, ticket_no, flight info etc.
                        Form1.Rezervasyon Rez = new Form1.Rezervasyon();
                        // Create a List of Name Gender Pairs collected from the PNR Details Table 
                        List<string[]> nameGenderPairs = new List<string[]>();
                        Rez.pnr = FRM.TicketList[FRM.CurrentTicket].pnr;
                        Rez.satis_yeri = FRM.TicketList[FRM.CurrentTicket].satis_yeri;
                        HtmlElement elementPassengerDetails = null;
                        // Passengers come from guestTable's first tbody; without that table, the
                        // first TBODY that follows an h2 reading Passagierdetails, in document
                        // order, is used.
                        HtmlElement element1 = wbDoc.GetElementById("guestTable"); 
                        if (element1 != null)
                            elementPassengerDetails = element1.GetElementsByTagName("tbody")[0];
                        else
                        {
                            foreach (HtmlElement el in wbDoc.GetElementsByTagName("h2"))//find Passagierdetails text, after that we can get the table we want to scrape
                            {
                                if (el.InnerText.Trim() == "Passagierdetails")
                                {
                                    elementPassengerDetails = NextElement(el, "TBODY");
                                    break;
                                }
                            }
                        }
                        if (elementPassengerDetails != null)
                        {
                            foreach (HtmlElement tr in elementPassengerDetails.GetElementsByTagName("tr"))//TR
                            {
                                HtmlElementCollection cols = tr.GetElementsByTagName("td");
                                // Name is built as cell 1, a space, then cell 0, to match ticket
                                // field 2 plus a space plus field 3 in the loop below. Cell 3
                                // gives the passenger type and cell 2 the title; a row matching no
                                // case keeps an empty gender.
                                string name = cols[1].InnerText.Trim() + " " + cols[0].InnerText.Trim();
                                string AdultCHDInfant = cols[3].InnerText;
                                string gender = "";
                                if (cols[2].InnerText != null)
                                {
                                    if (AdultCHDInfant.Contains("Erwachsener"))
                                    {
                                        if (cols[2].InnerText.Contains("Herr"))
                                            gender = "MR";
                                        else if (cols[2].InnerText.Contains("Frau"))
                                            gender = "MRS";
                                    }
                                    else if (AdultCHDInfant.Contains("Kleinkind"))
                                    {
                                        gender = "INF";
                                    }
                                    else if (AdultCHDInfant.Contains("Kind"))
                                    {
                                        gender = "CHD";
                                    }
                                }
                                nameGenderPairs.Add(new string[] { name, gender });
                            }
                        }

                        // !!!! Write Passenger Information (matches invoice page1)
                        int tempTicketPos = FRM.CurrentTicket;
                        // Walks TicketList from CurrentTicket while the PNR matches, adding one
                        // passenger per ticket and advancing CurrentTicket. Running past the end
                        // of the list throws, and the catch ends the loop. tempTicketPos keeps the
                        // first ticket of this PNR for its segment text.
                        try
                        {
                            while (FRM.TicketList[FRM.CurrentTicket].pnr == Rez.pnr)
                            {
                                Form1.Yolcu_Struct passenger = new Form1.Yolcu_Struct();
                                passenger.status = Form1.TicketStatus.Card;
                                passenger.ad = FRM.TicketList[FRM.CurrentTicket].ad;
                                passenger.soyad = FRM.TicketList[FRM.CurrentTicket].soyad;
                                string fullname = passenger.ad + " " + passenger.soyad;
                                // Every matching name overwrites cinsiyet, so the last match wins;
                                // a passenger with no match keeps the default value.
                                for (int k = 0; k < nameGenderPairs.Count; k++)
                                {
                                    if (nameGenderPairs[k][0] == fullname)
                                        passenger.cinsiyet = nameGenderPairs[k][1];
                                }
                                passenger.bilet_no = FRM.TicketList[FRM.CurrentTicket].biletno;
                                passenger.ucret = FRM.TicketList[FRM.CurrentTicket].ucret;
                                passenger.vergi = FRM.TicketList[FRM.CurrentTicket].vergi;
                                passenger.surcharge = FRM.TicketList[FRM.CurrentTicket].surcharge;
                                passenger.fiyat = FRM.TicketList[FRM.CurrentTicket].fiyat;
                                Rez.yolcular.Add(passenger);
                                FRM.CurrentTicket++;
                            }
                        }
                        catch (Exception) { }
                        
                        //flight information
                        string[] preFlightInfo = new string[4];
                        // Flight-number to airport-code pairs come from the first ticket of this
                        // PNR.
                        string[][] flightCodes = getFlightCodes2(FRM.TicketList[tempTicketPos].flugsegmente);    //ucuslar sert ayrac ile ayriliyor, stringde ;
                        HtmlElement element2 = wbDoc.GetElementById("odTable");
                        // Only rows of odTable's first tbody whose class is flight are read as
                        // flights.
                        HtmlElement element3 = element2.GetElementsByTagName("tbody")[0];
                        foreach (HtmlElement el in element3.GetElementsByTagName("tr"))
                        {
                            if (el.GetAttribute("className") == "flight")
                            {
                                try { 
                                    //Flights
                                    HtmlElementCollection td = el.GetElementsByTagName("td");
                                    Form1.Ucus_Struct flight = new Form1.Ucus_Struct();
                                    string flightInfo = td[0].InnerText.Trim();
                                    try {
                                        // Keeps the text up to the second space, then strips
                                        // spaces: "XQ 292 x" gives "XQ 292", then "XQ292", the
                                        // same shape as the numbers from getFlightCodes2.
                                        int index = flightInfo.IndexOf(' ', flightInfo.IndexOf(' ') + 1);
                                        if (index > -1)
                                            flightInfo = flightInfo.Substring(0, index);
                                    } catch (Exception) { }

                                    flight.ucus_no = flightInfo.Replace(" ", "");
                                    // Cell 9 is parsed as dd/MM/yyyy and rewritten as dd.MM.yyyy;
                                    // a date in any other format throws, and the row is dropped by
                                    // the outer catch.
                                    flight.tarih = DateTime.ParseExact(td[9].InnerText.Trim(), "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture).ToString("dd.MM.yyyy");
                                    flight.kalkis_saati = td[10].InnerText.Trim();
                                    flight.varis_saati = td[11].InnerText.Trim();
                                    string localDepart = td[1].InnerText.Trim();
                                    string localArrival = td[2].InnerText.Trim();
                                    //depart arrival is any unicode char exists, do flight code matching
                                    try
                                    {
                                        // A flight number found in flightCodes takes its codes
                                        // from there, and preFlightInfo remembers this row's page
                                        // names with those codes.
                                        for (int j = 0; j < flightCodes.Length; j++)
                                            if (flight.ucus_no == flightCodes[j][0])
                                            {
                                                flight.kalkis_yeri = flightCodes[j][1];
                                                flight.varis_yeri = flightCodes[j][2];
                                                //keep track of these name pairs, because in next turns it may not be able to
                                                //find proper flight code. its too fast maybe??
                                                preFlightInfo = new string[] { localDepart, localArrival, flight.kalkis_yeri, flight.varis_yeri };
                                            }
                                    }
                                    catch (Exception) { }
                                    
                                    // When both codes are still empty strings, the page's names
                                    // are used. If they are the previous match reversed, the
                                    // remembered codes are used swapped. Example: the earlier row
                                    // A to B matched codes X and Y, so this row B to A gets Y to
                                    // X.
                                    if (flight.kalkis_yeri == "" && flight.varis_yeri == "")
                                    {
                                        //cant find any clue, best logic for depart, arrival city that I can think of
                                        flight.kalkis_yeri = localDepart;
                                        flight.varis_yeri = localArrival;
                                        //if depart and arrival airport is reversed from previous row, reverse them
                                        if (preFlightInfo[0] == flight.varis_yeri && preFlightInfo[1] == flight.kalkis_yeri)
                                        {
                                            flight.kalkis_yeri = preFlightInfo[3];
                                            flight.varis_yeri = preFlightInfo[2];
                                        }
                                    }
                                    // Any exception in a row drops only that flight; the other
                                    // rows are still read.
                                    Rez.ucuslar.Add(flight);
                                } catch (Exception) { }
                            }
                        }

                        string parag = "";
                        // Sales info is the first p under the parent of the first h3 containing
                        // Verkaufsinformation; without one, parag stays empty.
                        HtmlElement elem = wbDoc.GetElementById("page-single-booking-lists-pnr-content");
                        foreach (HtmlElement h3 in elem.GetElementsByTagName("h3"))
                        {
                            if (h3.InnerText.Contains("Verkaufsinformation"))
                            {
                                parag = h3.Parent.GetElementsByTagName("p")[0].InnerText;
                                break;
                            }
                        }
                        // getSatisBilgisi returns contact, phone, email, seller in that order, so
                        // ad receives the contact value and the seller value is not used.
                        string[] satisinfo = getSatisBilgisi(parag);
                        Form1.Acente_Struct tmp_Acente = new Form1.Acente_Struct();
                        tmp_Acente.ad = satisinfo[0];
                        tmp_Acente.telefon = satisinfo[1];
                        tmp_Acente.email = satisinfo[2];
                        Rez.acente = tmp_Acente;
                        
                        //add
                        FRM.Rezervasyonlar.Add(Rez);
                        FRM.AddReztoList(FRM.Rezervasyonlar[FRM.Rezervasyonlar.Count - 1]);
                        FRM.CurrentRez++;    //işlenecek satış listesini de 1 arttır
                        FRM.NextRez();

                        //next
                        try { PNRNav(FRM.TicketList[FRM.CurrentTicket].pnr); }
                        catch (Exception) {  }

                        break;
                    }
                #endregion

                default:
                    // Any other Stage is reset to 0 without touching the page.
                    Stage = 0;
                    break;
            }
        }

        /// <summary>
        /// Stores the PNR for case 2 and runs the page's bookingList function, which loads the
        /// booking list where the lookup happens.
        /// </summary>
        private void PNRNav(string PNR)
        {
            NavPNR = PNR;
            wbDoc.InvokeScript("bookingList");
        }

        /// <summary>
        /// Groups rows by the value at sortIndex, in order of first appearance; the input list is
        /// emptied. Example keys A1, B, A2, C: x is A1, so A1 and A2 are moved out, then B, then C,
        /// giving A1, A2, B, C.
        /// </summary>
        private List<string[]> SortDataTable(List<string[]> table, int sortIndex)
        {
            List<string[]> sortedList = new List<string[]>();
            bool FLAG = false;
            while (table.Count() > 0)
            {
                FLAG = false;
                string[] x = table[0];
                for (int i = 0; i < table.Count(); i++)
                {
                    if (x[sortIndex] == table[i][sortIndex])
                    {
                        sortedList.Add(table[i]);
                        table.RemoveAt(i);
                        i--;
                        FLAG = true;
                    }
                }
                if (!FLAG && table.Count() > 0)
                {
                    sortedList.Add(x);
                    table.RemoveAt(0);
                }
            }
            return sortedList;
        }

        /// <summary>
        /// Returns the text between the first attrName=" in html and the next double quote.
        /// Example: onclick="viewdetails('1');" gives viewdetails('1');.
        /// </summary>
        private string getHtmlAttribute(string html, string attrName)
        {
            string startWord = attrName+"=\"";
            string endWord = "\"";
            int startIndex = html.IndexOf(startWord);
            int endIndex = html.IndexOf(endWord, startIndex + startWord.Length);
            string result = html.Substring(startIndex + startWord.Length, endIndex - startIndex - startWord.Length);
            return result;
        }

        /// <summary>
        /// Splits on spaces and takes every other token from the first one, each split on '-'.
        /// Example "AYT-SAW x ESB-AYT y" gives [AYT,SAW] and [ESB,AYT]; an odd last token is
        /// dropped.
        /// </summary>
        private string[][] getFlightCodes(string strFlights)
        {
            List<string[]> result = new List<string[]>();
            string[] tmp = strFlights.Split(' ');
            for (int i = 0; i < tmp.Count() / 2; i++)
            {
                result.Add(tmp[2 * i].Split('-'));
            }
            return result.ToArray();
        }

        //Alanya - Istanbul - Lubeck - Antalya; 08.12.2017
        //XQ 292	 SAW ESB	 04:20	 06:50
        //XQ 294	 AYT LBC	 07:40	 08:05
        private string[][] getFlightCodes2(string strFlights)
        {
            // Each " ; " part loses its first 11 characters. The flight number is the text before
            // the first '-', spaces removed; after the first space following that dash, the rest
            // is split on '-'. Example "XQ 292-1 SAW-ESB" gives XQ292, SAW, ESB. Parts that do not
            // fit are skipped.
            List<string[]> result = new List<string[]>();
            string[] splitKismi = strFlights.Split(new string[] { " ; " }, StringSplitOptions.None);
            for (int i = 0; i < splitKismi.Count(); i++)
            {
                try
                {
                    string str = splitKismi[i].Substring(11);   //kalkis-varis-tarih kismi array[9] index olarak
                    int ctn1 = str.IndexOf('-');
                    int ctn2 = str.IndexOf(' ', ctn1);
                    string flightNo = str.Substring(0, ctn1).Replace(" ", string.Empty);
                    string[] tmpFlight = str.Substring(ctn2+1).Split('-');
                    result.Add(new string[] { flightNo, tmpFlight[0],tmpFlight[1]});
                }
                catch (Exception) { }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Scans the whole document in order and returns the first element after elm whose TagName
        /// equals elmTag, or null; the caller passes an upper-case tag to match TagName as
        /// reported.
        /// </summary>
        private HtmlElement NextElement(HtmlElement elm, string elmTag)
        {
            bool found = false;
            for (int i = 0; i < wbDoc.All.Count; i++)
            {
                if (found)
                {
                    if (wbDoc.All[i].TagName == elmTag)
                        return wbDoc.All[i];
                }
                else
                {
                    if (wbDoc.All[i].Equals(elm))
                        found = true;
                }
            }
            return null;
        }

        /// <summary>
        /// Copies every input of the first form that has both a name and a value as a hidden field.
        /// It adds _eventId viewPNR and an empty confirmationCode, which InsertSubmitFormViewPNR
        /// fills in. The form id is TRXAMSForm.
        /// </summary>
        private void CreateViewPnrForm()
        {
            viewPnrFormHtml = "<form id=\"TRXAMSForm\" action=\"" + wbDoc.Forms[0].GetAttribute("action") + "\" method=\"post\">";
            foreach (HtmlElement element in wbDoc.Forms[0].GetElementsByTagName("input"))
            {
                string tmpValue = element.GetAttribute("value");
                if (element.Name != "" && tmpValue != "")
                    viewPnrFormHtml += "<input type=\"hidden\" name=\"" + element.Name + "\" value=\"" + tmpValue + "\"/>\n";
            }
            viewPnrFormHtml += "<input type=\"hidden\" name=\"_eventId\" value=\"viewPNR\"/>\n";
            viewPnrFormHtml += "<input type=\"hidden\" name=\"confirmationCode\" value=\"\"/>\n";
            viewPnrFormHtml += "</form>";
        }

        /// <summary>
        /// Same copy as CreateViewPnrForm, with _eventId invoicedetails and five empty fields
        /// filled in by InsertSubmitFormViewReportDetails.
        /// </summary>
        private void CreateReportDetailsForm()
        {
            reportDetailsFormHtml = "<form id=\"TRXAMSForm\" action=\"" + wbDoc.Forms[0].GetAttribute("action") + "\" method=\"post\">";
            foreach (HtmlElement element in wbDoc.Forms[0].GetElementsByTagName("input"))
            {
                string tmpValue = element.GetAttribute("value");
                if (element.Name != "" && tmpValue != "")
                    reportDetailsFormHtml += "<input type=\"hidden\" name=\"" + element.Name + "\" value=\"" + tmpValue + "\"/>\n";
            }
            reportDetailsFormHtml += "<input type=\"hidden\" name=\"_eventId\" value=\"invoicedetails\"/>\n";
            reportDetailsFormHtml += "<input type=\"hidden\" name=\"actionName\" value=\"\"/>\n";
            reportDetailsFormHtml += "<input type=\"hidden\" name=\"invoiceNum\" value=\"\"/>\n";
            reportDetailsFormHtml += "<input type=\"hidden\" name=\"currency\" value=\"\"/>\n";
            reportDetailsFormHtml += "<input type=\"hidden\" name=\"fopType\" value=\"\"/>\n";
            reportDetailsFormHtml += "<input type=\"hidden\" name=\"invoiceAgencyCode\" value=\"\"/>\n";
            reportDetailsFormHtml += "</form>";
        }

        /// <summary>
        /// Puts the captured form in a new div at the start of the body, sets the five values on it
        /// by name and submits it, which loads a details page (case 5).
        /// </summary>
        private void InsertSubmitFormViewReportDetails(string actionName, string invoiceNum, string currency, string fopType, string invoiceAgencyCode)
        {
            var divElement = wbDoc.CreateElement("DIV");
            divElement.InnerHtml = reportDetailsFormHtml;
            wbDoc.Body.InsertAdjacentElement(HtmlElementInsertionOrientation.AfterBegin, divElement);
            wbDoc.GetElementById("TRXAMSForm").All["actionName"].SetAttribute("value", actionName);  //invoice
            wbDoc.GetElementById("TRXAMSForm").All["invoiceNum"].SetAttribute("value", invoiceNum);
            wbDoc.GetElementById("TRXAMSForm").All["currency"].SetAttribute("value", currency);  //EUR
            wbDoc.GetElementById("TRXAMSForm").All["fopType"].SetAttribute("value", fopType);  //OP
            wbDoc.GetElementById("TRXAMSForm").All["invoiceAgencyCode"].SetAttribute("value", invoiceAgencyCode);
            wbDoc.GetElementById("TRXAMSForm").InvokeMember("submit");  //submit
        }

        /// <summary>
        /// Puts the captured view-PNR form at the start of the body, sets confirmationCode to the
        /// PNR and submits it, which loads the PNR page (case 6).
        /// </summary>
        private void InsertSubmitFormViewPNR(string PNR)
        {
            var divElement = wbDoc.CreateElement("DIV");
            divElement.InnerHtml = viewPnrFormHtml;
            wbDoc.Body.InsertAdjacentElement(HtmlElementInsertionOrientation.AfterBegin, divElement);
            wbDoc.GetElementById("TRXAMSForm").All["confirmationCode"].SetAttribute("value", PNR);
            wbDoc.GetElementById("TRXAMSForm").InvokeMember("submit");  //submit
        }

        /// <summary>
        /// Example: viewdetails('1','EUR','OP','A'); loses its wrapper, giving 1','EUR','OP','A;
        /// removing ', gives 1'EUR'OP'A, which splits on quotes into 1, EUR, OP, A.
        /// </summary>
        private string[] parseViewDetails(string jstr)
        {
            string params1 = jstr.Replace("viewdetails('", string.Empty).Replace("');", string.Empty);
            params1 = params1.Replace("'," ,string.Empty);
            return params1.Split('\'');
        }

        private string[] getSatisBilgisi(string paragraph)
        {
            // Reads lines of the form key: value. A line without a colon throws at splitInfo[1]
            // and is skipped, and text after a second colon is lost. Example "Telefon: 123" sets
            // phone to 123.
            string[] satisBilgisi = paragraph.Replace("\r\n", "\n").Split('\n');
            string seller = "", phone = "", email = "", contact = "";
            foreach (string satInfo in satisBilgisi)
            {
                try
                {
                    string[] splitInfo = satInfo.Trim().Split(':');
                    string key = splitInfo[0], val = splitInfo[1].Trim();
                    if (key.Contains("Kontakt"))
                        contact = val;
                    else if (key.Contains("Telefon"))
                        phone = val;
                    else if (key.Contains("E-Mail"))
                        email = val;
                    else if (key.Contains("Verkaufsstelle"))
                        seller = val;
                }
                catch { }
            }
            return new string[] { contact, phone, email, seller };
        }
        /// <summary>
        /// Keeps only tickets whose PNR equals pnr_text, and sets RezCount to 1, the one
        /// reservation kept, when any ticket matched.
        /// </summary>
        private void getsinglePNR_Tickets(string pnr_text)
        {
            FRM.tempTicketList.Clear();
            FRM.RezCount = 0;
            foreach (Form1.Ticket_Struct ticket in FRM.TicketList)
            {
                if (ticket.pnr == pnr_text)
                {
                    FRM.RezCount = 1;
                    FRM.tempTicketList.Add(ticket);
                }
            }
            //add
            FRM.TicketList.Clear();
            FRM.TicketList.AddRange(FRM.tempTicketList);
            FRM.tempTicketList.Clear();
        }

    }
}
