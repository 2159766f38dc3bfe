/*
 * A flat button coloured through ButtonColorType, which the constructor sets to Blue.
 */
using System.Drawing;
using System.Windows.Forms;

namespace QFIL.QualCtrl
{
    public class QualButton : Button
    {
        public enum QualButtonType
        {
            Blue
        }

        QualButtonType buttonColorType;

        public QualButton()
        {
            this.FlatStyle = FlatStyle.Flat;
            this.ButtonColorType = QualButtonType.Blue;
        }

        public QualButtonType ButtonColorType
        {
            get { return buttonColorType; }
            set
            {
                buttonColorType = value;
                // Every value gives these colours, so setting the type again restores them.
                this.BackColor = Color.FromArgb(50, 100, 200);
                this.ForeColor = Color.White;
            }
        }
    }
}
