/*
 * A form base that gives a white background and a centred position on screen.
 */
using System.Drawing;
using System.Windows.Forms;

namespace QFIL.QualCtrl
{
    public class QualForm : Form
    {
        public QualForm()
        {
            this.BackColor = Color.White;
            this.StartPosition = FormStartPosition.CenterScreen;
        }
    }
}
