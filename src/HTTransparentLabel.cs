/*
 * Reports itself as transparent to hit testing, so mouse presses fall through to the form and the
 * window can be dragged over the label.
 */
using System.Windows.Forms;

namespace 软件更新
{
    public class HTTransparentLabel : Label
    {
        private const int WM_NCHITTEST = 0x84;
        private const int HTTRANSPARENT = -1;
        protected override void WndProc(ref Message message)

        {
            if (message.Msg == WM_NCHITTEST)
                message.Result = (System.IntPtr)HTTRANSPARENT;

            else
                base.WndProc(ref message);
        }

    }
}
