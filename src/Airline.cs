/*
 * Builds a new handler object for a tag string and hands it the form stored at construction.
 * Callers get an object back and must check its type before using it.
 */
using System;

namespace VelvoDor
{
    class Airline
    {
        Form1 FRM;
        public Airline(Form1 frm1)
        {
            FRM = frm1;
        }
        public object getAirline(String tag)
        {
            switch (tag)
            {
                case "PGS":
                    return new PGS(FRM);
                case "SNX":
                    return new SNX(FRM);
                case "OHY":
                    return new OHY(FRM);
                case "GTS":
                    return new GTS(FRM);
                case "IATI":
                    return new IATI(FRM);
                case "DUS":
                    return new DUS(FRM);
                case "THY":
                    return new THY(FRM);
                case "THYKB":
                    return new THYKB(FRM);
                case "CRN":
                    return new CRN(FRM);
                case "ATR":
                    return new ATR(FRM);
            }
            // Reached for any tag without a case, including null or a different letter case such
            // as "thy", so callers get boxed false instead of a handler.
            return false;
        }
    }
}
