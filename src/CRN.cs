using System.Windows.Forms;

namespace VelvoDor
{
    public class CRN
    {
        private WebBrowser wb;
        private Form1 FRM;

        public CRN(Form1 frm1)
        {
            FRM = frm1;
        }

        public void init(WebBrowser wb1)
        {
            wb = wb1;
        }

        public void NewPage(string url)
        {
        }
    }
}
