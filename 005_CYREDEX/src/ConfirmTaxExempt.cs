using System;
using System.Windows.Forms;

namespace CYREDEX
{
    /// <summary>
    /// Confirms that the order is tax exempt, which needs the customer's exemption certificate.
    /// Do returns 1 when the user confirms, 0 otherwise; the link opens the certificate page.
    /// </summary>
    public partial class ConfirmTaxExempt : Form
    {
        const string CertificatePageURL = "https://www.boardhelp.example/tax-exempt-certificate";

        public ConfirmTaxExempt()
        {
            InitializeComponent();
        }

        public int Do()
        {
            return ShowDialog() == DialogResult.OK ? 1 : 0;
        }

        public void OpenCertificatePage()
        {
            WebUtils.gotoURL(CertificatePageURL);
        }

        private void CertificateLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            OpenCertificatePage();
        }
    }
}
