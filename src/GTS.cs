namespace VelvoDor
{
    /// <summary>The GTS agency portal, whose pages are those AgencyPortal reads.</summary>
    public class GTS : AgencyPortal
    {
        public GTS(Form1 frm1) : base(frm1)
        {
        }
    }
}
