/*
 * An empty Windows Forms window whose constructor only builds its designer components.
 */
using System.Windows.Forms;

namespace VaultIntegrationProcessor
{
    public partial class Form1 : Form
    {
        public Form1()
        {
            InitializeComponent();
        }
    }
}
