namespace VelvoDor
{
    /// <summary>The ATR agency portal, whose pages are those AgencyPortal reads.</summary>
    public class ATR : AgencyPortal
    {
        public ATR(Form1 frm1) : base(frm1)
        {
        }
    }
}
