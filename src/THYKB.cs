using System.Collections.Generic;

namespace VelvoDor
{
    /// <summary>
    /// The THY KolayBilet portal: the same login and ticket list as THY, but each ticket has a page
    /// of its own, whose flight table gives the departure and arrival times, and an itinerary
    /// receipt that THY_Parse reads (method 2).
    /// </summary>
    public class THYKB : THY
    {
        List<string[]> flightTimes = new List<string[]>();

        public THYKB(Form1 frm1) : base(frm1)
        {
        }

        protected override void OpenBooking()
        {
            FRM.ConnectionStatus(Form1.ConnStatus.ProrezInvent_);
            wb.Navigate(FRM.TicketList[FRM.CurrentRez].url);
        }

        /// <summary>The ticket's page: keeps its flight times and asks for its receipt.</summary>
        protected override void BookingPage()
        {
            flightTimes = parser.KB_getFlightsFromHTML();
            parser.InjectJavascript();
            parser.CallJavascript(wbDoc.GetElementById("receipt").GetAttribute("href"), 2);
        }

        /// <summary>The receipt gives no arrival time, so both times come from the ticket page's table.</summary>
        protected override void Received(Form1.Rezervasyon rez)
        {
            for (int i = 0; i < rez.ucuslar.Count; i++)
            {
                foreach (string[] flight in flightTimes)
                {
                    if (flight[0] == rez.ucuslar[i].ucus_no)
                    {
                        Form1.Ucus_Struct ucus = rez.ucuslar[i];
                        ucus.kalkis_saati = flight[1];
                        ucus.varis_saati = flight[2];
                        rez.ucuslar[i] = ucus;
                    }
                }
            }
            base.Received(rez);
        }
    }
}
