namespace VelvoDor
{
    /// <summary>The CRN agency portal, whose pages are those AgencyPortal reads.</summary>
    public class CRN : AgencyPortal
    {
        public CRN(Form1 frm1) : base(frm1)
        {
        }
    }
}
