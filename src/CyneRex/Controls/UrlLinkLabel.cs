/*
 * Makes a label that looks like a hyperlink and opens its Text through the shell when clicked.
 */
using System.Diagnostics;

namespace CyneRex.Controls;

public class UrlLinkLabel : Label
{
    public UrlLinkLabel()
    {
        // 初期設定
        this.Cursor = Cursors.Hand;
        this.Font = new Font(this.Font, FontStyle.Underline);
        this.ForeColor = SystemColors.HotTrack;

        // クリック時イベントを登録
        this.Click += UrlLinkLabel_Click;
    }

    private void UrlLinkLabel_Click(object? sender, EventArgs e)
    {
        ProcessStartInfo psInfo = new(this.Text)
        {
            UseShellExecute = true
        };
        // UseShellExecute hands Text to the default handler, and the returned process object, if
        // any, is only released.
        Process.Start(psInfo)?.Dispose();
    }
}
