/*
 * A label whose LabelFontMode setter applies a regular 8.25-point sans-serif font; until the mode
 * is set, the label keeps its default font.
 */
using System.Drawing;
using System.Windows.Forms;

namespace QFIL.QualCtrl
{
    public class QualLabel : Label
    {
        public enum QualLabelMode
        {
            Normal
        }

        QualLabelMode labelFontMode;

        public QualLabelMode LabelFontMode
        {
            get { return labelFontMode; }
            set
            {
                labelFontMode = value;
                this.Font = new Font(FontFamily.GenericSansSerif, 8.25F, FontStyle.Regular);
            }
        }
    }
}
