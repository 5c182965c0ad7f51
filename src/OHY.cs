/*
 * Runs one agent-portal session as a page-driven state machine. Each time the embedded browser
 * finishes a page, NewPage maps the page path to Stage and ProcessPage acts on the loaded document
 * for that stage. The steps are: log in, search the sales report for the day in FRM.Aktarma,
 * collect every ticket row into FRM.TicketList, then open each booking's detail page and its
 * contact page to build one Form1.Rezervasyon per booking. All progress lives on the shared Form1
 * (TicketList, CurrentTicket, CurrentRez, Rezervasyonlar, inAction). init must run before the
 * first page event so wb is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace VelvoDor
{
    /// <summary>
    /// Holds the browser, the current document and the stage between page loads; the only entry
    /// points are init and NewPage.
    /// </summary>
    public class OHY
    {
        WebBrowser wb;
        HtmlDocument wbDoc;
        /// <summary>
        /// Starts at 0, so the first page whose path is not in NewPage's switch (the login page)
        /// goes through the login branch; the other values are -1 for the error page and 1 to 7 for
        /// the portal pages handled below.
        /// </summary>
        int Stage = 0;
        Form1 FRM;


        public OHY(Form1 frm1)
        {
            FRM = frm1;
        }

        public void init(WebBrowser wb1)
        {
            wb = wb1;

        }

        /// <summary>
        /// Called once per completed navigation. A path not listed keeps the previous Stage and
        /// still runs ProcessPage, which is how the starting page reaches the login branch.
        /// </summary>
        public void NewPage(string url)
        {
            Uri myURL = new Uri(url);
            bool doRun = true;
            switch (myURL.LocalPath)
            {
                // GIRIS
                case "/Error.jsp":
                    Stage = -1;
                    break;

                case "/MemberRezvEntry.jsp":
                    Stage = 1;
                    break;

                // REZ SORGULA
                case "/AllSalesRepSum.jsp":
                    // The summary report loads twice: directly after the entry page (Stage 1
                    // becomes 2, fill dates and search) and again as the search result (any other
                    // Stage becomes 3, open the detail report).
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

                // WEBBROWSER EN BASLA VERILEN SONSUZ DONGUYU ENGELLIYOR
                case "/Common/include/RefreshPageFrame.jsp":
                    // Loads of this inner frame page would otherwise rerun the current stage's
                    // actions on every refresh.
                    doRun = false;
                    break;

            }
            if (doRun)
                ProcessPage();


        }





        /// <summary>
        /// Acts on the document for the current Stage. Most branches end by navigating, submitting
        /// or clicking, and the resulting page load calls NewPage again, which moves the flow to
        /// the next stage.
        /// </summary>
        private void ProcessPage()
        {

            // Re-read on every call because each navigation replaces the document.
            wbDoc = wb.Document;

            switch (Stage)
            {
                // Error page: reads the warning text next to the exclamation icon. One specific
                // message skips only the ticket being processed and moves on; any other message,
                // or no message found, ends the whole run.
                case -1:
                    FRM.ConnectionStatus(Form1.ConnStatus.StatError_);
                    HtmlElement tableError = null;
                    HtmlElementCollection imgElements = wbDoc.GetElementsByTagName("img");
                    string errMsg = "";
                    try
                    {
                        foreach (HtmlElement itemImg in imgElements)
                        {
                            if (itemImg.GetAttribute("src").Contains("exclamation.gif"))
                            {
                                tableError = itemImg.Parent;
                                // Climbs from the icon up to its enclosing table. If no icon
                                // exists, tableError stays null, the next lookup throws into the
                                // empty catch, errMsg stays empty and the run finishes.
                                while (tableError.TagName.ToUpper() != "TABLE")
                                {
                                    tableError = tableError.Parent;

                                }
                                break;
                            }
                        }
                        HtmlElementCollection mytableCollection = tableError.GetElementsByTagName("td");
                        foreach (HtmlElement itemElement in mytableCollection)
                        {
                            // The icon sits in a warning cell too, so only a warning cell without
                            // an img is taken as the message text.
                            if (itemElement.GetAttribute("classname") == "warning" && itemElement.GetElementsByTagName("img").Count == 0)
                            {
                                errMsg = itemElement.InnerText.Trim();
                            }
                            else if (itemElement.InnerHtml.Contains("Hata Kodu:"))
                            {
                                string errNum = itemElement.GetElementsByTagName("b")[0].InnerText.Trim();
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                    if (errMsg.Contains("yetkiniz bulunmamaktadır"))
                    {
                        // Shows the message with the current ticket's pnr, then advances
                        // CurrentTicket by one before asking NextRez whether to continue.
                        MessageBox.Show(errMsg + "\n\n\nPNR: " + FRM.TicketList[FRM.CurrentTicket].pnr);
                        FRM.CurrentTicket++;
                        FRM.NextRez();
                        if (FRM.inAction)
                        {
                            wb.Navigate(FRM.TicketList[FRM.CurrentTicket].url);
                        }
                    }
                    else
                    {
                        FRM.ConnectionStatus(Form1.ConnStatus.StatError_);
                        FRM.Finish();
                    }
                    break;
                /*---------------------------------------- OHY GIRIS-ADIM 1 ---------------------------------------------------*/
                case 0:
                    FRM.ConnectionStatus(Form1.ConnStatus.Login_);
                    // Login: fills the two fields of form1 from FRM.Aktarma and submits; any
                    // missing element is swallowed, so the page just stays as it is.
                    HtmlElement login = wbDoc.All.GetElementsByName("form1")[0];
                    if (login.Name.ToLower() == "form1")
                    {
                        try
                        {
                            login.Focus();
                            login.All.GetElementsByName("USERNAME")[0].Focus();
                            login.All.GetElementsByName("USERNAME")[0].SetAttribute("value", FRM.Aktarma.giris_kullanici_adi);
                            login.All.GetElementsByName("PASSWORD")[0].SetAttribute("value", FRM.Aktarma.giris_kullanici_sifre);
                            login.InvokeMember("submit");
                        }
                        catch (Exception)
                        {
                        }
                    }
                    break;
                /*---------------------------------------- OHY GIRIS-ADIM 2 ---------------------------------------------------*/
                case 1:
                    FRM.ConnectionStatus(Form1.ConnStatus.GenBookList_);
                    // Reaching the entry page means login succeeded; this request lands on the
                    // summary report with Stage still 1, which NewPage turns into 2.
                    wb.Navigate("https://acente.onurair.com/AllSalesRepSum.jsp?resetErrors=T");
                    break;
                /*---------------------------------------- OHY GIRIS-ADIM 3 ---------------------------------------------------*/
                case 2:
                    FRM.ConnectionStatus(Form1.ConnStatus.GenInvList_);
                    // The search end date is the day after the chosen date (so month and year roll
                    // over as needed), formatted dd/MM/yyyy to match str_tarih; rows from that
                    // extra day are filtered out in Stage 4.
                    DateTime NextDayDate = FRM.Aktarma.tarih.AddDays(1);
                    string str_nextday_tarih = NextDayDate.ToString("dd") + "/" + NextDayDate.ToString("MM") + "/" + NextDayDate.ToString("yyyy");
                    HtmlElement p2 = wbDoc.All["DBSTARTDATE"];
                    HtmlElement p3 = wbDoc.All["DBENDDATE"];
                    p2.SetAttribute("value", FRM.Aktarma.str_tarih);
                    p3.SetAttribute("value", str_nextday_tarih);
                    // Runs the page's own search script; the reloaded summary page comes back
                    // through NewPage as Stage 3.
                    wbDoc.InvokeScript("search");
                    break;

                /*---------------------------------------- OHY REZ SORGULA-ADIM 4 ---------------------------------------------------*/
                case 3:
                    bool divfound = false;
                    foreach (HtmlElement div in wbDoc.GetElementsByTagName("div"))
                    {
                        // Picks the div whose own tag carries displayReport while none of its
                        // children do, so the click goes to the element with the handler and not
                        // to an outer container.
                        if (div.OuterHtml.Contains("displayReport") && !div.InnerHtml.Contains("displayReport"))
                        {
                            div.InvokeMember("click");
                            divfound = true;
                            break;
                        }

                    }

                    // With no report link there are no sales to read, so the run ends as not found
                    // (ErrInvList_).
                    if (!divfound)
                    {
                        FRM.ConnectionStatus(Form1.ConnStatus.ErrInvList_);
                        FRM.Finish();
                    }

                    break;
                /*---------------------------------------- OHY REZ SORGULA-ADIM 5 ---------------------------------------------------*/
                case 4:
                    // Each link to RezvEdit.jsp is one ticket row: the link's grandparent is its
                    // tr, and that row's next sibling holds sales place and passenger name as
                    // plain text.
                    HtmlElement htmlrezForm = wbDoc.All["form1"];
                    HtmlElementCollection allRez = htmlrezForm.GetElementsByTagName("a");
                    string allrezUrl = "";
                    Form1.Ticket_Struct tmp_biletstruct = new Form1.Ticket_Struct();
                    List<string[]> allTickets = new List<string[]>();
                    foreach (HtmlElement one in allRez)
                    {
                        allrezUrl = one.GetAttribute("href");
                        if (allrezUrl.Contains("RezvEdit.jsp?"))
                        {
                            tmp_biletstruct = new Form1.Ticket_Struct();
                            tmp_biletstruct.pnr = one.InnerText;
                            tmp_biletstruct.url = allrezUrl;

                            HtmlElement trElementMain = one.Parent.Parent;
                            HtmlElement trElementSecondary = one.Parent.Parent.NextSibling;

                            HtmlElementCollection tdcollections = trElementMain.GetElementsByTagName("td");


                            // rezervasyon tarihi secili tarihe ait degilse
                            DateTime myRezTarih = DateTime.ParseExact(tdcollections[1].InnerText, "dd-MM-yyyy HH:mm", System.Globalization.CultureInfo.InvariantCulture);
                            // The row date is rebuilt as dd/MM/yyyy so it can be compared as a
                            // string with str_tarih; this drops rows from the extra day the search
                            // range includes.
                            string str_rezTarih = myRezTarih.ToString("dd") + "/" + myRezTarih.ToString("MM") + "/" + myRezTarih.ToString("yyyy");
                            if (FRM.Aktarma.str_tarih != str_rezTarih)
                                continue;


                            // Cell 3 holds the ticket number; when it contains a parenthesis,
                            // ParseParantez replaces it with the extracted part, and a failure
                            // keeps the raw text.
                            tmp_biletstruct.biletno = tdcollections[3].InnerText;
                            // (-) icerisindeki biletnosunu getir
                            try
                            {
                                if (tmp_biletstruct.biletno.Contains("("))
                                {
                                    tmp_biletstruct.biletno = FRM.ParseParantez(tmp_biletstruct.biletno);
                                }
                            }
                            catch (Exception)
                            {
                            }
                            tmp_biletstruct.ucret = tdcollections[4].InnerText;
                            tmp_biletstruct.vergi = tdcollections[6].InnerText;
                            // surcharge alanlarinin toplanmasi
                            try
                            {
                                // Cells 5, 7 and 12 are joined by newlines and summed by
                                // EvalPriceExp; on failure surcharge is taken as zero.
                                tmp_biletstruct.surcharge = FRM.EvalPriceExp(tdcollections[5].InnerText.Trim() + "\n" + tdcollections[7].InnerText.Trim() + "\n" + tdcollections[12].InnerText.Trim());
                            }
                            catch (Exception)
                            {
                                tmp_biletstruct.surcharge = "0.00";
                            }
                            // Toplam fiyat
                            try
                            {
                                // Cell 13 is the row total, also evaluated through EvalPriceExp; a
                                // total that cannot be read is taken as zero.
                                tmp_biletstruct.fiyat = FRM.EvalPriceExp(tdcollections[13].InnerText);
                            }
                            catch (Exception)
                            {
                                tmp_biletstruct.fiyat = "0.00";
                            }

                            // son olarak secondary Table bilgilerini almaya calisiyor
                            try
                            {
                                // herhangi bi bilgiye eriselememesine karsi basta degiskenleri bos atadim
                                tmp_biletstruct.satis_yeri = "";
                                tmp_biletstruct.ad = "";
                                tmp_biletstruct.soyad = "";
                                tmp_biletstruct.cinsiyet = "";
                                // burda da istenen bilgiler ":" vs gibi ayraclar ile donulmus haldeki HTML alanina denk geliyor
                                // onu basit split - explode methodlariyla ayiriyorum
                                string[] st_sat, st_name, st_ad;
                                // Split on ':' gives the sales place at index 0 and the name part
                                // at index 2. The name part is split on a backslash into name and
                                // gender, and the name on spaces: "AAA BBB CCC\MR" gives soyad
                                // AAA, ad "BBB CCC", cinsiyet MR. Any missing part leaves the
                                // empty strings set above.
                                st_sat = trElementSecondary.InnerText.Split(':');
                                tmp_biletstruct.satis_yeri = st_sat[0].Trim();
                                st_name = st_sat[2].Split('\\');
                                st_name[0] = st_name[0].Trim();
                                st_ad = st_name[0].Split(' ');
                                for (int ctr = 1; ctr < st_ad.Length; ctr++)
                                {
                                    tmp_biletstruct.ad += st_ad[ctr] + " ";
                                }
                                tmp_biletstruct.ad = tmp_biletstruct.ad.Trim();
                                tmp_biletstruct.soyad = st_ad[0];
                                tmp_biletstruct.cinsiyet = st_name[1];
                            }
                            catch (Exception)
                            {
                            }
                            // Flattened to a fixed index layout so the merge below can sum indexes
                            // 6 to 9 (ucret, vergi, surcharge, fiyat) by position and match on
                            // index 2 (biletno).
                            string[] myInfoArray = new string[11];
                            myInfoArray[0] = tmp_biletstruct.url;
                            myInfoArray[1] = tmp_biletstruct.pnr;
                            myInfoArray[2] = tmp_biletstruct.biletno;
                            myInfoArray[3] = tmp_biletstruct.ad;
                            myInfoArray[4] = tmp_biletstruct.soyad;
                            myInfoArray[5] = tmp_biletstruct.cinsiyet;
                            myInfoArray[6] = tmp_biletstruct.ucret;
                            myInfoArray[7] = tmp_biletstruct.vergi;
                            myInfoArray[8] = tmp_biletstruct.surcharge;
                            myInfoArray[9] = tmp_biletstruct.fiyat;
                            myInfoArray[10] = tmp_biletstruct.satis_yeri;
                            allTickets.Add(myInfoArray);
                        }
                    }
                    // Rows sharing a ticket number are folded into one. On a pass that finds
                    // partners of the first row, their amounts are added into it with two decimals
                    // and the partners are removed; the first row is moved to tmpticketsArray only
                    // on a later pass that finds no partner. Example: two rows with the same
                    // biletno and ucret 100 and 50 become one entry with ucret 150.00.
                    List<string[]> tmpticketsArray = new List<string[]>();
                    bool found = false;
                    while (allTickets.Count() > 0)
                    {
                        found = false;
                        string[] virtualTicket = allTickets[0];
                        for (int ctr = 0; ctr < allTickets.Count(); ctr++)
                        {
                            if (virtualTicket[2] == allTickets[ctr][2] && ctr != 0)
                            {
                                virtualTicket[6] = (float.Parse(virtualTicket[6]) + float.Parse(allTickets[ctr][6])).ToString("0.00");
                                virtualTicket[7] = (float.Parse(virtualTicket[7]) + float.Parse(allTickets[ctr][7])).ToString("0.00");
                                virtualTicket[8] = (float.Parse(virtualTicket[8]) + float.Parse(allTickets[ctr][8])).ToString("0.00");
                                virtualTicket[9] = (float.Parse(virtualTicket[9]) + float.Parse(allTickets[ctr][9])).ToString("0.00");
                                allTickets.RemoveAt(ctr);
                                found = true;
                            }
                        }
                        if (!found && allTickets.Count() > 0)
                        {
                            tmpticketsArray.Add(virtualTicket);
                            allTickets.RemoveAt(0);
                        }

                    }
                    for (int ctr = 0; ctr < tmpticketsArray.Count(); ctr++)
                    {
                        string[] myInfoArray = tmpticketsArray[ctr];
                        tmp_biletstruct = new Form1.Ticket_Struct();
                        tmp_biletstruct.url = myInfoArray[0];
                        tmp_biletstruct.pnr = myInfoArray[1];
                        tmp_biletstruct.biletno = myInfoArray[2];
                        tmp_biletstruct.ad = myInfoArray[3];
                        tmp_biletstruct.soyad = myInfoArray[4];
                        tmp_biletstruct.cinsiyet = myInfoArray[5];
                        tmp_biletstruct.ucret = myInfoArray[6];
                        tmp_biletstruct.vergi = myInfoArray[7];
                        tmp_biletstruct.surcharge = myInfoArray[8];
                        tmp_biletstruct.fiyat = myInfoArray[9];
                        tmp_biletstruct.satis_yeri = myInfoArray[10];
                        // fiyat 0 olanlari eklememesini sagliyor
                        if (float.Parse(tmp_biletstruct.fiyat) != 0.0)
                        {
                            try
                            {
                                // RezCount counts bookings, not tickets: it grows only when the
                                // pnr differs from the last stored ticket, which relies on
                                // same-pnr tickets arriving next to each other. On an empty list
                                // the index -1 throws and the catch counts the first booking.
                                if (FRM.TicketList[FRM.TicketList.Count - 1].pnr != tmp_biletstruct.pnr)
                                    FRM.RezCount++;
                            }
                            catch (Exception)
                            {
                                FRM.RezCount++;
                            }
                            FRM.TicketList.Add(tmp_biletstruct);
                        }
                    }
                    // bir single pnr numaras?n? yazarsan initial liste icerisinden sadece bu listeyi alip onu atiyor
                    // fetch datayi kullanmiyor biliyorsun
                    if (FRM.textPNR.Text.Trim() != "")
                    {
                        // A pnr typed in textPNR narrows the collected list to that booking only.
                        getsinglePNR_Tickets(FRM.textPNR.Text.Trim());
                    }

                    // Starts the per-booking loop: the first ticket's url loads RezvEdit.jsp,
                    // which becomes Stage 5. If nothing is left, the run ends as not found (ErrInvList_).
                    if (FRM.TicketList.Count > 0)
                    {
                        FRM.ConnectionStatus(Form1.ConnStatus.InitGetRez_);
                        FRM.toolStripStatusLabel1.Text = FRM.TicketList.Count + " " + FRM.lang.fetch_info_res_count2;
                        FRM.NextRez();
                        if (FRM.inAction)
                        {
                            wb.Navigate(FRM.TicketList[FRM.CurrentTicket].url);
                        }
                    }
                    else
                    {
                        FRM.ConnectionStatus(Form1.ConnStatus.ErrInvList_);
                        FRM.Finish();
                    }
                    break;

                // Booking detail page: turns the run of consecutive tickets with this pnr into
                // passengers, reads the flights, stores the booking, then opens the contact page.
                case 5:
                    FRM.ConnectionStatus(Form1.ConnStatus.ProrezInvent_);
                    Form1.Rezervasyon RezBilgileri = new Form1.Rezervasyon();

                    // bu sayede iptal edilmis rezervasyonlar list icerisinden siliniyor
                    if (wbDoc.Body.InnerText.Contains("Opsiyonlu PNR") || wbDoc.Body.InnerText.Contains("Iptal Edilmis PNR"))
                    {

                        // buraya kadar geldikten sonra  zaten bilgilerin geldigini aninca indexini kullanarak tekrar eski olanlari siler
                        // bir tekrar arama yapmadim yeni listte cunku ilkinde curindex dogru siraya geliyor
                        // eski listte index ilerliyor
                        FRM.TicketList.RemoveAt(FRM.CurrentTicket);


                        // Only the ticket at CurrentTicket is removed; other tickets of the same
                        // booking stay in the list and come back to this page one by one.
                        FRM.NextRez();
                        if (FRM.inAction)
                        {
                            wb.Navigate(FRM.TicketList[FRM.CurrentTicket].url);
                        }
                        break;
                    }

                    try
                    {
                        // The do-while moves CurrentTicket across every ticket with the same pnr,
                        // so it ends on the first ticket of the next booking. On the last ticket
                        // the index goes past the end and the exception ends the loop.
                        RezBilgileri.pnr = FRM.TicketList[FRM.CurrentTicket].pnr;
                        RezBilgileri.satis_yeri = FRM.TicketList[FRM.CurrentTicket].satis_yeri;
                        RezBilgileri.url = FRM.TicketList[FRM.CurrentTicket].url;
                        do
                        {
                            Form1.Yolcu_Struct virtual_Yolcu = new Form1.Yolcu_Struct();
                            virtual_Yolcu.status = Form1.TicketStatus.Card;
                            virtual_Yolcu.bilet_no = FRM.TicketList[FRM.CurrentTicket].biletno;
                            virtual_Yolcu.ucret = FRM.TicketList[FRM.CurrentTicket].ucret;
                            virtual_Yolcu.vergi = FRM.TicketList[FRM.CurrentTicket].vergi;
                            // bu fiyatlari oncelikle bilet listine ekledim ondan sonra geri tersine yolcu listine yerlestiriyorum
                            virtual_Yolcu.surcharge = FRM.TicketList[FRM.CurrentTicket].surcharge;
                            virtual_Yolcu.fiyat = FRM.TicketList[FRM.CurrentTicket].fiyat;
                            virtual_Yolcu.ad = FRM.TicketList[FRM.CurrentTicket].ad;
                            virtual_Yolcu.soyad = FRM.TicketList[FRM.CurrentTicket].soyad;
                            // The gender text from the report row goes through FRM.ConvertGender
                            // before it is stored.
                            virtual_Yolcu.cinsiyet = FRM.ConvertGender(FRM.TicketList[FRM.CurrentTicket].cinsiyet);
                            RezBilgileri.yolcular.Add(virtual_Yolcu);
                            FRM.CurrentTicket++;
                        }
                        while (FRM.TicketList[FRM.CurrentTicket].pnr == FRM.TicketList[FRM.CurrentTicket - 1].pnr);
                    }
                    catch (Exception)
                    {
                    }

                    // bilet listinin aktarmi sonlandi artik ucus bilgilerinin aktarmina basliyorum
                    HtmlElement Table_Main = null;
                    // The flight table is the first table inside the dataTable div that shows the
                    // flight-number header.
                    foreach (HtmlElement one in wbDoc.Body.GetElementsByTagName("div"))
                    {
                        if (one.GetAttribute("className") == "dataTable" && one.InnerText.Contains("Uçuş No"))
                        {
                            Table_Main = one.GetElementsByTagName("table")[0];
                            break;
                        }
                    }

                    // Remembers ticket-table texts already seen, so each distinct route and date
                    // text adds one entry to ucusBilgileri.
                    List<string> seenRouteTexts = new List<string>();
                    List<string[]> ucusBilgileri = new List<string[]>();
                    if (Table_Main != null)
                    {
                        if (!Table_Main.InnerText.Contains("Uçuş bulunamadı"))
                        {
                            // Reads the ticket-number table: cell 2 of each oddrow row is split
                            // first on a space, then on a dash, giving entries of {date
                            // dd/MM/yyyy, from, to}. Rows that do not split this way are skipped
                            // by the catch.
                            foreach (HtmlElement one in wbDoc.Body.GetElementsByTagName("div"))
                            {
                                if (one.GetAttribute("className") == "dataTable" && one.Parent.InnerText.Contains("Bilet Numaralari"))
                                {
                                    foreach (HtmlElement row in one.GetElementsByTagName("tbody")[0].GetElementsByTagName("tr"))
                                    {
                                        if (row.GetAttribute("className").Contains("oddrow"))
                                        {
                                            try
                                            {
                                                string flightDateSlashed = row.GetElementsByTagName("td")[2].InnerText.Trim();
                                                if (flightDateSlashed != "" && !seenRouteTexts.Contains(flightDateSlashed))
                                                {
                                                    string[] temp_station = flightDateSlashed.Split(' ');
                                                    string[] temp_route = temp_station[0].Split('-');
                                                    seenRouteTexts.Add(flightDateSlashed);
                                                    ucusBilgileri.Add(new string[] { temp_station[1], temp_route[0], temp_route[1] });
                                                }
                                            }
                                            catch (Exception)
                                            {
                                            }
                                        }
                                    }
                                    break;
                                }
                            }

                            HtmlElement headTable = Table_Main.GetElementsByTagName("tbody")[0];
                            HtmlElementCollection tdsOfHead;

                            // Only rows with these two classes are flight rows; other rows of the
                            // table are passed over.
                            foreach (HtmlElement row in headTable.GetElementsByTagName("tr"))
                            {
                                if (row.GetAttribute("className").Contains("oddRowBlack") || row.GetAttribute("className").Contains("lightRow"))
                                {
                                    try
                                    {
                                        tdsOfHead = row.GetElementsByTagName("td");
                                        Form1.Ucus_Struct ucus = new Form1.Ucus_Struct();
                                        ucus.ucus_no = tdsOfHead[1].InnerText;
                                        ucus.kalkis_yeri = tdsOfHead[2].InnerText;
                                        ucus.varis_yeri = tdsOfHead[3].InnerText;
                                        // sadece dd.MM.yyyy  formatina donderiyorum cektigim tarihi
                                        // onunla bilet numaralarindan aldiklarim ile uyumlu hale geliyor
                                        ucus.tarih = DateTime.ParseExact(tdsOfHead[5].InnerText, "dd/MM/yy", System.Globalization.CultureInfo.InvariantCulture).ToString("dd.MM.yyyy");
                                        ucus.kalkis_saati = tdsOfHead[7].InnerText;
                                        // Only the part before '/' is kept as the arrival time.
                                        ucus.varis_saati = tdsOfHead[8].InnerText.Split('/')[0];
                                        try
                                        {
                                            // Departure and arrival places are replaced with the
                                            // ones from the ticket table that has the same date.
                                            // When several segments share a date, the last match
                                            // wins.
                                            foreach (string[] allChecks in ucusBilgileri)
                                            {
                                                string flightDateString = DateTime.ParseExact(allChecks[0], "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture).ToString("dd.MM.yyyy");
                                                if (ucus.tarih == flightDateString)
                                                {
                                                    ucus.kalkis_yeri = allChecks[1];
                                                    ucus.varis_yeri = allChecks[2];
                                                }
                                            }
                                        }
                                        catch (Exception)
                                        {
                                        }
                                        RezBilgileri.ucuslar.Add(ucus);
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                            }
                        }
                    }

                    // The booking is stored before the contact page loads, because Stage 7
                    // attaches the contact to the last entry of Rezervasyonlar.
                    FRM.Rezervasyonlar.Add(RezBilgileri);
                    wb.Navigate("https://acente.onurair.com/RezvContactsChange.jsp");

                    break;

                case 6:
                    break;

                // Contact page: reads contact name, email and phone from form1 and attaches them
                // to the booking stored in Stage 5.
                case 7:
                    HtmlElement contactForm = wbDoc.All["form1"];
                    Form1.Acente_Struct contact = new Form1.Acente_Struct();
                    contact.ad = contactForm.All["ContactName"].GetAttribute("value");
                    contact.email = contactForm.All["Email"].GetAttribute("value");
                    // The phone is the country code, area code and number joined with no
                    // separators.
                    contact.telefon = contactForm.All["PhoneCountryCode"].GetAttribute("value") +
                        contactForm.All["PhoneAreaCode"].GetAttribute("value") + contactForm.All["PhoneNumber"].GetAttribute("value");
                    FRM.Rezervasyonlar[FRM.Rezervasyonlar.Count - 1].acente = contact;

                    // burda bi ara gelsin yazmaya basliyorum
                    FRM.AddReztoList(FRM.Rezervasyonlar[FRM.Rezervasyonlar.Count - 1]);
                    // CurrentRez counts finished bookings; CurrentTicket already points at the
                    // next booking after the Stage 5 loop.
                    FRM.CurrentRez++;

                    FRM.NextRez();
                    if (FRM.inAction)
                    {
                        wb.Navigate(FRM.TicketList[FRM.CurrentTicket].url);
                    }

                    break;

                default:
                    // Any stage outside the handled set is reset to 0, so the next page load goes
                    // through the login branch.
                    Stage = 0;
                    break;
            }

        }

        /// <summary>
        /// Keeps only the tickets whose pnr equals pnr_text exactly and sets RezCount to 1, the one
        /// reservation kept, when any ticket matched. tempTicketList is used as scratch space and
        /// is empty again afterwards.
        /// </summary>
        private void getsinglePNR_Tickets(string pnr_text)
        {

            FRM.tempTicketList.Clear();
            FRM.RezCount = 0;
            foreach (var item in FRM.TicketList)
            {
                if (item.pnr == pnr_text)
                {
                    FRM.RezCount = 1;
                    FRM.tempTicketList.Add(item);
                }
            }
            FRM.TicketList.Clear();
            FRM.TicketList.AddRange(FRM.tempTicketList);
            FRM.tempTicketList.Clear();

        }
    }
}
