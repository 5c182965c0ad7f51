/*
 * Turns airline ticket text, fetched by script inside a hosted WebBrowser page, into a
 * Form1.Rezervasyon and passes it to a callback the caller supplies. initParser stores the browser
 * and callback and exposes this object to page script as window.external. InjectJavascript then
 * defines a page function that sends GET requests, and CallJavascript invokes it with a URL and a
 * mode. Each successful response returns through passData into parseTicketText, which cuts out
 * labelled fields with getValueByName, normalises them with the small parse helpers, and reads
 * flight rows from the dash-delimited flight block. KB_getFlightsFromHTML instead reads flight
 * rows from a table in the loaded document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Globalization;

namespace VelvoDor
{
    //Using this attribute we have explicit control over which classes and types are actually visible to COM
    //it’s more security safe
    [System.Runtime.InteropServices.ComVisible(true)]
    public class THY_Parse
    {
        /// <summary>
        /// Browser shared by every method that touches the page. It stays null until initParser
        /// runs, so the other page methods need that call first.
        /// </summary>
        private WebBrowser wb;
        /// <summary>
        /// Receives the finished reservation at the end of each parseTicketText run, so it runs
        /// once per successful response.
        /// </summary>
        private CallBackFunction CallbackFunc; 
        public delegate void CallBackFunction(Form1.Rezervasyon Rez);
        
        public void initParser(WebBrowser wb1, CallBackFunction callback)
        {
            wb = wb1;
            // Makes this object the page's window.external, which relies on the ComVisible
            // attribute above. Script calls such as window.external.passData then arrive at this
            // object's public methods.
            wb.ObjectForScripting = this;
            CallbackFunc = callback;
        }

        /// <summary>
        /// Entry point for page script. The injected request function calls it with either the
        /// logLines value from a JSON response (mode 1) or the markup-stripped text of an HTML
        /// response (mode 2).
        /// </summary>
        public void passData(string data)
        {
            Console.WriteLine("passData(data) httpresponse Success:\n");
            Console.WriteLine(data);

            parseTicketText(data);
        }

        /// <summary>
        /// Needs InjectJavascript to have run on the current document, because ams_HttpRequest
        /// exists only after that script is evaluated. The request is asynchronous, so any result
        /// arrives later through passData.
        /// </summary>
        public void CallJavascript(string url, int method)
        {
            Console.WriteLine("CallJavascript " + url);
            wb.Document.InvokeScript("ams_HttpRequest", new object[] { url, method });

        }

        public void InjectJavascript()
        {
            HtmlElement newdiv;
            // Hidden holder for mode 2 responses. Assigning the response HTML to its innerHTML and
            // reading innerText back strips the markup before the text is passed on.
            newdiv = wb.Document.CreateElement("div");
            newdiv.SetAttribute("id", "ams_http_response");
            newdiv.SetAttribute("data-responseID", "");
            wb.Document.Body.AppendChild(newdiv);


            // Defines a global page function that sends an asynchronous GET. Only a completed
            // request with status 200 reaches passData; other statuses and unknown modes produce
            // no call.
            string js_code = @"function ams_HttpRequest(url, method) {
var xhttp = new XMLHttpRequest();
xhttp.onreadystatechange = function() {
    if (this.readyState == 4 && this.status == 200) {
        if(method == 1){//QuickRes
            var JsonParsed = JSON.parse(this.responseText);
            var logLines = JsonParsed.apiResponse.logLines;
            //document.getElementById('ams_http_response').innerHTML = logLines;
            //var newRespID = Math.random().toString(36).substring(7);
            //document.getElementById('ams_http_response').setAttribute('data-responseID', newRespID);
            //var sArr = JSON.stringify(myArr);
            //window.external(sArr);
            window.external.passData(logLines);
        }else if(method == 2){//Kolaybilet
            document.getElementById('ams_http_response').innerHTML = this.responseText;
            var str_data = document.getElementById('ams_http_response').innerText;
            window.external.passData(str_data);
        }
        
    }
};
              xhttp.open('GET', url, true);
              xhttp.send();
            }";

            Console.WriteLine("InjectJavascript");
            // execScript evaluates the code in the page's global scope, so ams_HttpRequest stays
            // callable through InvokeScript afterwards.
            wb.Document.InvokeScript("execScript", new Object[] { js_code, "JavaScript" });
        }
        /// <summary>
        /// Supports two text layouts, chosen by a marker string: "ELECTRONIC TICKET DISPLAY" and
        /// "ITINERARY RECEIPT UPDATED". They differ in the e-mail label, the issue-date format and
        /// how taxes are summed. Text with neither marker keeps an empty e-mail and empty taxes and
        /// leaves ISSUED_ON unconverted.
        /// </summary>
        private void parseTicketText(string ticketText)
        {
            Console.WriteLine("\n---parseTicketText---\n");

            var PAX_NAME = getValueByName(ticketText, "PAX NAME");
            var TICKET_NUMBERS = getValueByName(ticketText, "TICKET NUMBERS");
            var ISSUED_ON = getValueByName(ticketText, "ISSUED ON");
            var ISSUED_BY = getValueByName(ticketText, "ISSUED BY"); 
            var PNR_REFERENCE = getValueByName(ticketText, "PNR REFERENCE");
            var BASE_FARE = getValueByName(ticketText, "BASE FARE");
            var TOTAL_AMOUNT = getValueByName(ticketText, "TOTAL AMOUNT");
            var E_MAIL_ADDRESS = "";
            var TAXES_TOTAL = "";

            PNR_REFERENCE = parsePNR(PNR_REFERENCE);
            // Keeps only the part before the first slash; text without a slash is kept whole, and
            // an empty value stays empty.
            TICKET_NUMBERS = TICKET_NUMBERS.Split('/')[0];


            if (ticketText.Contains("ELECTRONIC TICKET DISPLAY"))
            {
                E_MAIL_ADDRESS = getValueByName(ticketText, "E-MAIL ADDRESS");

                try
                {
                    // The first seven characters are read as ddMMMyy in invariant culture and
                    // rewritten as dd.MM.yyyy. A short or unparsable value throws, and the empty
                    // catch keeps the raw text.
                    DateTime ISSUED_ON_dt = DateTime.ParseExact(ISSUED_ON.Substring(0, 7), "ddMMMyy", CultureInfo.InvariantCulture);
                    ISSUED_ON = ISSUED_ON_dt.ToString("dd.MM.yyyy");
                }
                catch (Exception) { }
               
                TAXES_TOTAL = getValueByName(ticketText, "TAXES");
                // Collapses every decimal number found in the TAXES value into one sum.
                TAXES_TOTAL = parseDecimalsText(TAXES_TOTAL);



            } else if (ticketText.Contains("ITINERARY RECEIPT UPDATED"))
            {
                E_MAIL_ADDRESS = getValueByName(ticketText, "YOLCU MAILI");
                try
                {
                    // This layout carries the date as yyyyMMdd in its first eight characters. On
                    // any failure the raw value is kept.
                    ISSUED_ON = DateTime.ParseExact(ISSUED_ON.Substring(0, 8), "yyyyMMdd", CultureInfo.InvariantCulture).ToString("dd.MM.yyyy");
                }
                catch (Exception) { }

                // Here taxes appear on several TAXES lines, so they are summed over the whole text
                // rather than taken from one label.
                TAXES_TOTAL = getTAXES(ticketText);
            }

            
            ISSUED_BY = parse_issuedby(ISSUED_BY); 
             
            E_MAIL_ADDRESS = E_MAIL_ADDRESS.Split('/')[0];
            
            BASE_FARE = parseDecimalsText(BASE_FARE);
            TOTAL_AMOUNT = parseDecimalsText(TOTAL_AMOUNT);

            //VARIABLE CONTENT
            Console.WriteLine("PAX_NAME: " + PAX_NAME);
            Console.WriteLine("TICKET_NUMBERS: " + TICKET_NUMBERS);
            Console.WriteLine("ISSUED_ON: " + ISSUED_ON);
            Console.WriteLine("ISSUED_BY: " + ISSUED_BY);
            Console.WriteLine("PNR_REFERENCE: " + PNR_REFERENCE);
            Console.WriteLine("E_MAIL_ADDRESS: " + E_MAIL_ADDRESS);
            Console.WriteLine("BASE_FARE: " + BASE_FARE);
            Console.WriteLine("TOTAL_AMOUNT: " + TOTAL_AMOUNT);
            Console.WriteLine("TAXES Total: " + TAXES_TOTAL);
            Console.WriteLine("---");
            
            //STRUCT PARSE
            Form1.Rezervasyon Rez = new Form1.Rezervasyon();
            Rez.pnr = PNR_REFERENCE;
            Rez.satis_yeri = ISSUED_BY;
            Rez.tarih = ISSUED_ON;

            // Always a three-element array of first name, surname and gender; entries are empty
            // when the name could not be split.
            var Yolcu_Str = parse_PAX_NAME(PAX_NAME);
            Console.WriteLine("Name: " + Yolcu_Str[0]);
            Console.WriteLine("Surname: " + Yolcu_Str[1]);
            Console.WriteLine("Gender: " + Yolcu_Str[2]);

            // An exception while building the passenger drops only that passenger; the flights and
            // the callback still follow.
            try
            {
                Form1.Yolcu_Struct Yolcu = new Form1.Yolcu_Struct();
                Yolcu.status = Form1.TicketStatus.Card;
                Yolcu.bilet_no = TICKET_NUMBERS;
                Yolcu.ad = Yolcu_Str[0];
                Yolcu.soyad = Yolcu_Str[1];
                Yolcu.cinsiyet = Yolcu_Str[2];
                Yolcu.ucret = BASE_FARE;
                Yolcu.vergi = TAXES_TOTAL;
                Yolcu.surcharge = "0.00";
                Yolcu.fiyat = TOTAL_AMOUNT;
                Rez.yolcular.Add(Yolcu);
            }
            catch (Exception) { }
             


            // An empty region yields no flight rows, so the reservation still reaches the
            // callback, with no flights.
            var ticketFlightText = getFlightsTextRegion(ticketText);
            Console.WriteLine("\nFlights:\n" + ticketFlightText);
            var Flights_table = parse_flightbox(ticketFlightText);
            foreach (var row in Flights_table)
            {
                Console.WriteLine("\n---FLIGHTS TABLE---");
                Console.WriteLine("ucus_no:" + row[0]);
                Console.WriteLine("kalkis_yeri:" + row[1]);
                Console.WriteLine("varis_yeri:" + row[2]);
                Console.WriteLine("ucus_tarih:" + row[3]);
                Console.WriteLine("kalkis_saati:" + row[4]);
                Console.WriteLine("varis_saati:" + row[5]);
                // A row that fails here is skipped. Date or time parse errors inside
                // parse_flightbox are not caught in that method and leave parseTicketText before
                // the callback runs.
                try
                {
                    Form1.Ucus_Struct Ucus = new Form1.Ucus_Struct();
                    Ucus.ucus_no = row[0];
                    Ucus.kalkis_yeri = row[1].Trim();
                    Ucus.varis_yeri = row[2].Trim();
                    Ucus.tarih = row[3];
                    Ucus.kalkis_saati = row[4];
                    Ucus.varis_saati = row[5];
                    Rez.ucuslar.Add(Ucus);
                }
                catch (Exception) { }
            }

            Form1.Acente_Struct Acente_Prop = new Form1.Acente_Struct();
            Acente_Prop.email = E_MAIL_ADDRESS;
            Rez.acente = Acente_Prop;

            //Call Rezervasyon
            CallbackFunc(Rez);
        }
         
        /// <summary>
        /// Returns the first run of six uppercase letters or digits. A longer run is cut to its
        /// first six characters, and text with no such run gives "".
        /// </summary>
        private string parsePNR(string pnr_reference)
        {
            string reg = @"[A-Z0-9]{6}";
            Match m = Regex.Match(pnr_reference, reg);

            if (m.Success)
            {
                return m.Value;
            }
            return "";

        }
        private string getFlightsTextRegion(string ticketText)
        {
            string ticketFlightText = "";
            // Blocks are separated by a line of exactly this many dashes. The flight block is the
            // first one that mentions CPN but none of the header labels that can share a block
            // with it.
            string[] FLIGHT_INFO = ticketText.Split(new[] { "-------------------------------" }, StringSplitOptions.None);
            foreach (var row in FLIGHT_INFO)
            {
                if (row.Contains("CPN") && !row.Contains("PURGE DATE") && !row.Contains("PAX NAME") && !row.Contains("BASE FARE"))
                {
                    ticketFlightText = row.Trim();
                    break;
                }
            }
            return ticketFlightText;
        }

        //getValueByName("VALUE")
        private string getValueByName(string ticketText, string find_str)
        {
            string ret_value = "";
            try
            {
                int strIndex = ticketText.IndexOf(find_str);
                int colonIndex = ticketText.IndexOf(":", strIndex);

                // Despite its name, this holds the position of the next colon, which marks the
                // start of the following label line.
                int newLineIndex = ticketText.IndexOf(":", colonIndex + 1);
                int divIndex = ticketText.IndexOf("-------", colonIndex);
                newLineIndex = (divIndex > -1 && newLineIndex > divIndex ? divIndex : newLineIndex);


                if (newLineIndex > -1)
                {
                    // Searching backwards from the next colon finds the break that ends this
                    // field's line or lines. If that break comes before the field's own colon,
                    // Substring throws and "" is returned. The same happens when no later colon
                    // exists, because the value is left empty.
                    int retLastIndex = ticketText.LastIndexOf("\n", newLineIndex);

                    // value of tag
                    ret_value = ticketText.Substring((colonIndex + 1), retLastIndex - colonIndex - 1);
                }
            }
            catch (Exception) { }
            
            return ret_value.Trim();
        }

        private string getTAXES(string ticketText)
        {
            decimal toplam = 0;
            decimal tax = 0;
            // The greedy ".*" makes each match run to the last decimal on its line, and the amount
            // is the first decimal in the text after the first colon, so a currency code before
            // it is skipped. Any parse failure stops the loop, leaving only the amounts already
            // added.
            string reg = @"TAXES(?:.*)(\d+.\d+)";
            Match m = Regex.Match(ticketText, reg);

            try
            {
                while (m.Success)
                {
                    string taxText = Regex.Match(m.Value.Split(':')[1], @"\d+.\d+").Value;
                    tax = decimal.Parse(taxText, CultureInfo.InvariantCulture);

                    toplam += tax;
                    m = m.NextMatch();

                }
            }
            catch (Exception) { }

            // With no TAXES line the sum is 0, so the text is "0" in the current culture's format.
            return toplam.ToString();
        }

        private string[] parse_PAX_NAME(string PAX_NAME)
        {
            string lastname = "", firstname = "", gender = "";

            try
            {
                if (PAX_NAME != "")
                {
                    string[] str = PAX_NAME.Split(' ');
                    // The name is expected as "SURNAME/FIRSTNAMES TITLE", where the title is the
                    // last word or the one before a closing "INF". A missing slash or title
                    // throws, and the catch leaves the fields set before the error in place.
                    int title = Math.Max(str.Length - 1, 1);
                    // For "AAA/BBB MISS INF" the words are [AAA/BBB, MISS, INF], so the title
                    // moves from index 2 to 1. The first name is BBB, MISS maps to CHD, and the "
                    // INF" check below turns it into INF.
                    if (title > 1 && str[title] == "INF") title--;
                    firstname = str[0].Split('/')[1];
                    // Words between the slash part and the title join the first name, so "AAA/BBB
                    // CCC MR" gives first name "BBB CCC".
                    for (int i = 1; i < title; i++) firstname += " " + str[i];
                    lastname = str[0].Split('/')[0];
                    gender = str[title];
                    if (gender == "MSTR" || gender == "MISS")
                    {
                        gender = "CHD";
                    }
                    if (gender == "CHD")
                    {
                        if (PAX_NAME.Contains(" INF"))
                        {
                            gender = "INF";
                        }
                    }


                }
            }
            catch (Exception)
            {
            }

            string[] res = { firstname, lastname, gender };
            return res;
        }

        /// <summary>
        /// Sums every match of digits, any one character, then digits, so "TRY 100.00" gives
        /// 100.00, and each further amount in the text is added. A parse failure keeps the amounts
        /// already added, and input with no match gives 0.
        /// </summary>
        private string parseDecimalsText(string str_decimals)
        {
            decimal result = 0;
            try
            {
                string regex = @"\d+.\d+";
                Match m;

                for (m = Regex.Match(str_decimals, regex); m.Success; m = m.NextMatch())
                {
                    result += decimal.Parse(m.Value, CultureInfo.InvariantCulture);
                }
            }
            catch (Exception)
            {
            }

            return result.ToString();
        }

        private string parse_issuedby(string str)
        {
            // Folds line breaks into spaces and shrinks runs of spaces, so a value split over
            // lines can match the patterns as one line.
            str = str.Trim().Replace("\n", " ").Replace("\r", " ").Replace("  ", " ").Replace("  ", " ");
            string PP = @"([A-Z]{2})\/";
            // Takes a greedy run of at least ten capitals and spaces that starts with three
            // capitals.
            string NAME = @"([A-Z]{3,})([A-Z ]{7,})";

            string PP_str = "";
            string NAME_str = "";
            try
            {
                Match match_pp = Regex.Match(str, PP);
                Match match_name = Regex.Match(str, NAME);

                if (match_pp.Success)
                {
                    PP_str = match_pp.Groups[1].Value;
                }
                if (match_name.Success)
                {
                    NAME_str = match_name.Value;
                }
            }
            catch(Exception  )
            {
                return "";
            }

            // Either part can be empty, so input matching neither pattern gives " / ".
            return (PP_str + " / " + NAME_str);
        }
        private List<string[]> parse_flightbox(string ticketFlightText)
        {
            Console.WriteLine("\nparse_flightbox:");

            // Row layout with a three-letter code, then text up to TK and four digits, an hh:mm
            // time, and a ddMMMyy date. Because . does not cross line breaks, each match stays on
            // one line. Group 2 is everything between the code and TK, which the caller trims;
            // this layout supplies no arrival time, so varis_saati stays "".
            string pattern2 = @"([A-Z]{3})(.*)TK(\d{4}) ([0-9][0-9]:[0-5][0-9])(.*)(\d{2}[A-Z]{3}\d{2})";
            // E-ticket row layout: TK, a space and four digits, an eight-digit yyyyMMdd date, two
            // three-letter codes, and an HHmm-HHmm time pair.
            string eT_ticket_form_pattern = @"TK (\d{4}) .*(\d{8}).*([A-Z]{3}) ([A-Z]{3}).*(\d{4})-(\d{4})";
             
            

            string ucus_no = "";
            string kalkis_yeri, varis_yeri;
            string tarih, kalkis_saati, varis_saati;
            kalkis_yeri = varis_yeri = "";
            tarih = kalkis_saati = varis_saati = "";
            string[] str = null;
            List<string[]> list = new List<string[]>();

            var match = Regex.Match(ticketFlightText, pattern2);
            var match2 = Regex.Match(ticketFlightText, eT_ticket_form_pattern);
            bool match_found = false;

            while (match.Success)
            {
                ucus_no = "TK" + match.Groups[3].Value;
                kalkis_yeri = match.Groups[1].Value;
                varis_yeri = match.Groups[2].Value;
                tarih = match.Groups[6].Value;
                kalkis_saati = match.Groups[4].Value;
                // ParseExact throws on a bad date. Nothing here catches it, so the exception
                // leaves this method.
                DateTime tarih_dt = DateTime.ParseExact(tarih, "ddMMMyy", CultureInfo.InvariantCulture);
                tarih = tarih_dt.ToString("dd.MM.yyyy");
                str = new string[] { ucus_no, kalkis_yeri, varis_yeri, tarih, kalkis_saati, varis_saati };
                list.Add(str);
                match = match.NextMatch();
                match_found = true;
            }
            
            // The e-ticket layout is tried only when the first layout found no row at all, so the
            // two layouts never mix in one result.
            if (!match_found) // E-TICKET
            {
                while (match2.Success)
                {
                    ucus_no = "TK" + match2.Groups[1].Value;
                    kalkis_yeri = match2.Groups[3].Value;
                    varis_yeri = match2.Groups[4].Value;
                    tarih = match2.Groups[2].Value;
                    kalkis_saati = match2.Groups[5].Value;
                    varis_saati = match2.Groups[6].Value;

                    DateTime tarih_dt, dt;
                    tarih_dt = DateTime.ParseExact(tarih, "yyyyMMdd", CultureInfo.InvariantCulture);

                    // Both times are four-digit HHmm values rewritten as HH:mm, so 0930 becomes
                    // 09:30.
                    dt = DateTime.ParseExact(kalkis_saati, "HHmm", CultureInfo.InvariantCulture);
                    kalkis_saati = dt.ToString("HH:mm");
                    dt = DateTime.ParseExact(varis_saati, "HHmm", CultureInfo.InvariantCulture);
                    varis_saati = dt.ToString("HH:mm");
                    tarih = tarih_dt.ToString("dd.MM.yyyy");

                    str = new string[] { ucus_no, kalkis_yeri, varis_yeri, tarih, kalkis_saati, varis_saati };
                    list.Add(str);
                    
                    match2 = match2.NextMatch();
                }
            }
             
                   
            return list; 
        }

        /// <summary>
        /// Reads from the page currently in the browser, not from fetched text. Each returned row
        /// holds three entries: the flight code and two hh:mm times. The list is empty when no
        /// table contains both header words.
        /// </summary>
        public List<string[]> KB_getFlightsFromHTML()
        {
            string s_UCUS_NO_KALKIS_VARIS_TARIHI = @"(TK\d{4})(?:.*)(\d{2}:\d{2})(?:.*)(\d{2}:\d{2})";
            string ucus_no, kalkis_saati, varis_saati;
            ucus_no = kalkis_saati = varis_saati = "";
            string[] str;
            List<string[]> list = new List<string[]>();
            HtmlElement elemTbl = null;
            Match m;

            foreach (HtmlElement tbl in wb.Document.GetElementsByTagName("table"))
            {
                if (tbl.InnerText.Contains("Kalkış") && tbl.InnerText.Contains("Varış"))
                {
                    elemTbl = tbl;
                    break;
                }
            }

            try
            {
                if (elemTbl != null)
                {
                    // Only the first tbody is read. Rows without a TK code and two times are
                    // skipped, and any exception ends the scan, keeping the rows already
                    // collected.
                    foreach (HtmlElement row in elemTbl.GetElementsByTagName("tbody")[0].GetElementsByTagName("tr"))
                    {
                        m = Regex.Match(row.InnerText.Trim(), s_UCUS_NO_KALKIS_VARIS_TARIHI);
                        if (m.Success)
                        {
                            ucus_no = m.Groups[1].Value;
                            kalkis_saati = m.Groups[2].Value;
                            varis_saati = m.Groups[3].Value;
                            str = new string[] { ucus_no, kalkis_saati, varis_saati };
                            list.Add(str);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
             
            return list;
        }
    }
}
