// Stand-in for FrontPage 2003 (Microsoft.Office.Interop.FrontPage): the application with its
// menu bar and its page and web events, the host's own calls that open, save and close pages and
// webs, and a Main that plays FrontPage loading the add-in.
namespace Microsoft.Office.Interop.FrontPage
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using Extensibility;
    using Microsoft.Office.Core;
    using Microsoft.Office.Interop.FrontPageEditor;

    public delegate void PageWindowEvent(PageWindowEx pPage);
    public delegate void PageCloseEvent(PageWindowEx pPage, ref bool Cancel);
    public delegate void WebEvent(WebEx pWeb);
    public delegate void WebCloseEvent(WebEx pWeb, ref bool Cancel);

    public class PageWindowEx
    {
        public string Path;
        public FPHTMLDocument Document;
    }

    public class WebEx { }

    public class Application
    {
        public CommandBars CommandBars = new CommandBars { new CommandBar { Name = "Menu Bar", Controls = { new CommandBarPopup { Caption = "File" } } } };
        public WebEx ActiveWeb;
        public PageWindowEx ActivePageWindow;
        public event PageWindowEvent OnPageWindowActivate;
        public event PageCloseEvent OnPageClose;
        public event WebEvent OnWebOpen, OnWebNew;
        public event WebCloseEvent OnWebClose;

        public SearchInfo CreateSearchInfo() => new SearchInfo();

        public void OpenPage(string path)
        {
            ActivePageWindow = new PageWindowEx { Path = path, Document = new FPHTMLDocument { Html = File.ReadAllText(path) } };
            OnPageWindowActivate?.Invoke(ActivePageWindow);
        }

        public void SavePage() => File.WriteAllText(ActivePageWindow.Path, ActivePageWindow.Document.Html);

        public void ClosePage()
        {
            bool cancel = false;
            OnPageClose?.Invoke(ActivePageWindow, ref cancel);
            ActivePageWindow = null;
        }

        public void OpenWeb(bool isNew = false)
        {
            ActiveWeb = new WebEx();
            (isNew ? OnWebNew : OnWebOpen)?.Invoke(ActiveWeb);
        }

        public void CloseWeb()
        {
            bool cancel = false;
            OnWebClose?.Invoke(ActiveWeb, ref cancel);
            ActiveWeb = null;
        }

        /// <summary>FrontPage.exe page.htm: the user clicks the add-in's button on the page.</summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application fp = new Application();
            // There is no COM here: the ProgId is looked up as a type name in DorroVo.dll.
            Assembly addIns = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DorroVo.dll"));
            IDTExtensibility2 addIn = (IDTExtensibility2)Activator.CreateInstance(addIns.GetType("DorroVo.Connect", true));
            Array custom = new object[0];
            addIn.OnConnection(fp, ext_ConnectMode.ext_cm_Startup, addIn, ref custom);
            addIn.OnStartupComplete(ref custom);
            fp.OpenPage(args[0]);
            ((CommandBarPopup)fp.CommandBars["Menu Bar"].Controls["File"]).Controls.OfType<CommandBarButton>().Last().Execute();
            fp.SavePage();
            fp.ClosePage();
            addIn.OnBeginShutdown(ref custom);
            addIn.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
        }
    }
}
