using System;
using System.Windows.Forms;

namespace CYREDEX
{
    /// <summary>
    /// Asks how pasted objects take the nets of the copied ones. Do returns the mode chosen:
    /// PasteKeepNets (1, the pasted copies join the copied objects' nets), PasteWithoutNets (2,
    /// the copies are pasted unconnected), or PasteCancelled (0).
    /// </summary>
    public partial class dialogPasteWithNets : Form
    {
        public const int PasteCancelled = 0;
        public const int PasteKeepNets = 1;
        public const int PasteWithoutNets = 2;

        public dialogPasteWithNets()
        {
            InitializeComponent();
        }

        public int Do()
        {
            if (ShowDialog() != DialogResult.OK)
                return PasteCancelled;
            return radioKeepNets.Checked ? PasteKeepNets : PasteWithoutNets;
        }
    }
}
