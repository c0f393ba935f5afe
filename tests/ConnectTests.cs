using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DorroVo;
using Extensibility;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.FrontPageEditor;
using Xunit;
using FrontPage = Microsoft.Office.Interop.FrontPage.Application;

public class ConnectTests
{
    /// <summary>
    /// The quoted content holds '&gt;', '&lt;', '&amp;' and double quotes, so placing it needs tag
    /// matching that honours quoted attribute values; a plain scan for '&gt;' would end the tag
    /// early.
    /// </summary>
    const string Label = "<meta http-equiv=\"PICS-Label\" content='(PICS-1.1 \"http://x/?a=1&b=2\" l r (n 0) \"a>b<c\")'>";
    FrontPage fp = new FrontPage();
    Connect addIn = new Connect();

    /// <summary>
    /// xUnit creates a new instance per test, so no host or add-in state carries over;
    /// OnStartupComplete is not called here.
    /// </summary>
    public ConnectTests()
    {
        Array custom = new object[0];
        addIn.OnConnection(fp, ext_ConnectMode.ext_cm_Startup, addIn, ref custom);
    }

    /// <summary>
    /// Single also checks that the add-in put exactly one control in the File menu.
    /// </summary>
    CommandBarButton Button => (CommandBarButton)((CommandBarPopup)fp.CommandBars["Menu Bar"].Controls["File"]).Controls.Single();

    FPHTMLDocument Open(string html)
    {
        // A new temporary file per page; the tests do not delete it.
        string path = Path.GetTempFileName();
        File.WriteAllText(path, html);
        fp.OpenPage(path);
        return fp.ActivePageWindow.Document;
    }

    // Clicks the button and answers its dialog (null: Cancel); returns the messages shown.
    List<string> Click(string answer)
    {
        List<string> messages = new List<string>();
        // A WinForms timer ticks through the message loop, so it fires while the modal dialog
        // opened by Execute is pumping messages; each tick handles every open form.
        Timer timer = new Timer { Interval = 100 };
        timer.Tick += (s, e) =>
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
            {
                TextBox box = f.Controls.OfType<TextBox>().FirstOrDefault();
                if (box == null) // Mono's message box keeps its text in this field
                    messages.Add((string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f));
                // A form without a text box is a message box and is closed; with a null answer the
                // input dialog is closed as well, which acts as Cancel.
                if (box == null || answer == null)
                    f.Close();
                else
                {
                    box.Text = answer;
                    ((Button)f.AcceptButton).PerformClick();
                }
            }
        };
        timer.Start();
        Button.Execute();
        timer.Stop();
        return messages;
    }

    [Fact]
    public void ButtonInFileMenuFollowsPagesAndWebs()
    {
        // Disabled with nothing open, enabled by a page, disabled again once it closes; with a web
        // open the button stays enabled after the page closes, until the web closes, and a new web
        // enables it too.
        Assert.False(Button.Enabled);
        Open("<html></html>");
        Assert.True(Button.Enabled);
        fp.ClosePage();
        Assert.False(Button.Enabled);
        fp.OpenWeb();
        Open("<html></html>");
        fp.ClosePage();
        Assert.True(Button.Enabled);
        fp.CloseWeb();
        Assert.False(Button.Enabled);
        fp.OpenWeb(true);
        Assert.True(Button.Enabled);
    }

    [Fact]
    public void ClickPutsLabelLastInHead()
    {
        FPHTMLDocument doc = Open("<html><head><title>T</title></head><body>x</body></html>");
        // No messages means no message box appeared; the label lands just before the closing head
        // tag.
        Assert.Empty(Click(Label));
        Assert.Equal("<html><head><title>T</title>" + Label + "</head><body>x</body></html>", doc.Html);
    }

    [Fact]
    public void ClickReplacesEveryExistingLabel()
    {
        FPHTMLDocument doc = Open("<head><meta http-equiv='pics-label' content='a'><title>T</title><META HTTP-EQUIV=PICS-LABEL><meta name=\"pics-label\"></head>");
        Click(Label);
        // The single-quoted and unquoted http-equiv metas match without case and both go, the
        // label taking the first one's place; the name="pics-label" meta stays.
        Assert.Equal("<head>" + Label + "<title>T</title><meta name=\"pics-label\"></head>", doc.Html);
    }

    [Fact]
    public void PageWithoutHeadShowsMessageAndStaysUnchanged()
    {
        FPHTMLDocument doc = Open("<html><body>x</body></html>");
        Assert.Equal(new[] { "Operation failed:  You have inserted an incorrect LORSALIX label" }, Click(Label));
        Assert.Equal("<html><body>x</body></html>", doc.Html);
    }

    [Fact]
    public void CancelLeavesPageUnchanged()
    {
        FPHTMLDocument doc = Open("<head><meta http-equiv=\"pics-label\"></head>");
        Click(null);
        Assert.Equal("<head><meta http-equiv=\"pics-label\"></head>", doc.Html);
    }

    [Fact]
    public void PublicCallsCheckAndInsertOnAPage()
    {
        FPHTMLDocument doc = Open("<head></head>");
        Assert.False(addIn.CheckExistingLabel(doc));
        addIn.InsertLabel(doc, Label);
        Assert.True(addIn.CheckExistingLabel(doc));
        Assert.Equal("<head>" + Label + "</head>", doc.Html);
    }
}
