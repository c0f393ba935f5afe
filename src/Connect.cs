namespace DorroVo
{
    using System;
    using System.Runtime.InteropServices;
    using Extensibility;
    using System.Resources;
    using System.Windows.Forms;
    using Microsoft.Office.Core;
    using IHTMLBodyElement = Microsoft.Office.Interop.FrontPageEditor.IHTMLBodyElement;

    /// <summary>
    ///   The object for implementing an Add-In.
    ///   </summary>
    [GuidAttribute("D833E780-1820-43A5-A106-D67CDF21F4C1"), ProgId("DorroVo.Connect")]
    public partial class Connect : Object, Extensibility.IDTExtensibility2 
    {
        private Microsoft.Office.Interop.FrontPage.Application fp;
        private Microsoft.Office.Core.CommandBarPopup cbFileMenu;
        private Microsoft.Office.Core.CommandBar cb;
        private Microsoft.Office.Core.CommandBarButton e_myBtn;
        private Object addInInstance;

        /// <summary>
        ///		Implements the constructor for the Add-in object.
        ///		Place your initialization code within this method.
        ///	</summary>
        public Connect()
        {

        }

        /// <summary>
        /// Expects a document open in the page editor and a label that is a complete HTML fragment,
        /// since it is inserted as markup.
        /// </summary>
        public void InsertLabel(Microsoft.Office.Interop.FrontPageEditor.FPHTMLDocument doc, String label) 
        {
            Object tagName = "head";
            Microsoft.Office.Interop.FrontPageEditor.IHTMLElementCollection headTags = null;
            Microsoft.Office.Interop.FrontPageEditor.IHTMLElement headElt = null;
            // An existing label is replaced rather than added, so the head holds at most one
            // pics-label meta tag after a successful call.
            if (CheckExistingLabel(doc))
            {
                ReplaceExistingLabel(doc, label);
                return;
            }
            try
            {
                Microsoft.Office.Interop.FrontPageEditor.DispFPHTMLDocument disp_doc = (Microsoft.Office.Interop.FrontPageEditor.DispFPHTMLDocument)doc;
                headTags = (Microsoft.Office.Interop.FrontPageEditor.IHTMLElementCollection)disp_doc.all.tags(tagName);
                // Only the first head element is used; if the page has none, item returns nothing
                // and the call below throws, which ends up in the catch.
                headElt = (Microsoft.Office.Interop.FrontPageEditor.IHTMLElement)headTags.item(null, 0);
                // "beforeend" appends the label as the last child of the first head element, after
                // anything already in it.
                headElt.insertAdjacentHTML("beforeend", label);
            }
            catch(Exception e)
            {
                // Every exception from the lookup or the insert gives this same message, whatever
                // its cause.
                MessageBox.Show("Operation failed:  You have inserted an incorrect LORSALIX label");
            }
        }

        /// <summary>
        /// Returns true when the page has a meta tag whose http-equiv is pics-label. The replace
        /// type is none, so this query only looks and never changes the page.
        /// </summary>
        public bool CheckExistingLabel(Microsoft.Office.Interop.FrontPageEditor.FPHTMLDocument doc)
        {
            Microsoft.Office.Interop.FrontPageEditor.SearchInfo cSearchInfo = fp.CreateSearchInfo();
            Object oBody = null;
            bool res = false;
            string query;
            Microsoft.Office.Interop.FrontPageEditor.IHTMLBodyElement cBody = (IHTMLBodyElement)doc.body;
            // The search covers a text range made from the body element.
            oBody = cBody.createTextRange();
            

             query = "<?xml version='1.0' encoding='utf-8' ?>";
             query += "<fpquery version='1.0'>";
             query += "<queryparams inhtml='true' />";
             query += "<find tag='meta'>";
             query += "<rule type='attribute' attribute='http-equiv' compare='=' value='pics-label' />";
             query += "</find>";
             query += "<replace type='none' />";
             query += "</fpquery>";
            
            //now use the query
            cSearchInfo.QueryContents = query;
            res = doc.Find(cSearchInfo, null, ref oBody);
            return res;
        }

        public void ReplaceExistingLabel(Microsoft.Office.Interop.FrontPageEditor.FPHTMLDocument doc, String label)
        {
            Microsoft.Office.Interop.FrontPageEditor.SearchInfo cSearchInfo = fp.CreateSearchInfo();
            Object oBody = null;
            Microsoft.Office.Interop.FrontPageEditor.IHTMLTxtRange cTxtRange = null;
            // The label goes into a double-quoted XML attribute of the query, so its markup has to
            // be escaped first. The ampersand is escaped first, otherwise the entities made by the
            // later replacements would be escaped a second time (e.g. "<" would end up as
            // "&amp;lt;").
            label = label.Replace("&", "&amp;");
            label = label.Replace("<", "&lt;");
            label = label.Replace(">", "&gt;");
            label = label.Replace("\"", "&quot;");
            label = label.Replace("'", "&apos;");
            bool res;
            string query;
            Microsoft.Office.Interop.FrontPageEditor.IHTMLBodyElement cBody = (IHTMLBodyElement)doc.body;
            oBody = cBody.createTextRange();
            // The range is collapsed to its start, so the search begins at the top of the body.
            cTxtRange = cBody.createTextRange();
            cTxtRange.collapse(true);
            

            query = "<?xml version=\"1.0\" encoding=\"utf-8\" ?> ";
            query += "<fpquery version=\"1.0\">";
            query += "<queryparams inhtml=\"true\" />";
            query += "<find tag=\"meta\">";
            query += "<rule type=\"attribute\" attribute=\"http-equiv\" compare=\"=\" value=\"pics-label\" />";
            query += "</find>";
            query += "<replace type=\"replaceTagAndContents\" html=\"";
            query += label;
            query += "\" />";
            query += "</fpquery>";

            //now use the query
            cSearchInfo.QueryContents = query;
            // Find is called again until it returns false, so every matching pics-label meta tag
            // is replaced, not just the first; each search starts after what the last one put, so
            // a replacement that still matches the query is not found again.
            do
            { 
                res = doc.Find(cSearchInfo, cTxtRange, ref oBody);
                cTxtRange = (Microsoft.Office.Interop.FrontPageEditor.IHTMLTxtRange)oBody;
                cTxtRange.collapse(false);
                // The first match gets the label and the later ones nothing, so it stands once.
                cSearchInfo.QueryContents = query.Replace("html=\"" + label + "\"", "html=\"\"");
            }while(res == true);  
        }

        /// <summary>
        ///     Implements the OnConnection method of the IDTExtensibility2 interface.
        ///     Adds the button to the File menu, off until a page or a web opens.
        ///   </summary>
        public void OnConnection(object application, Extensibility.ext_ConnectMode connectMode, object addInInst, ref System.Array custom)
        {
            fp = (Microsoft.Office.Interop.FrontPage.Application)application;
            addInInstance = addInInst;
            cb = fp.CommandBars["Menu Bar"];
            cbFileMenu = (CommandBarPopup)cb.Controls["File"];
            e_myBtn = (CommandBarButton)cbFileMenu.Controls.Add(MsoControlType.msoControlButton, Type.Missing, Type.Missing, Type.Missing, true);
            e_myBtn.Caption = "Insert PICS Label...";
            e_myBtn.Enabled = false;
            e_myBtn.Click += e_myBtn_Click;
            fp.OnPageWindowActivate += fp_OnPageWindowActivate;
            fp.OnPageClose += fp_OnPageClose;
            fp.OnWebOpen += fp_OnWebOpen;
            fp.OnWebNew += fp_OnWebNew;
            fp.OnWebClose += fp_OnWebClose;
        }

        /// <summary>
        /// Cancel, or OK on an empty answer, changes nothing.
        /// </summary>
        private void e_myBtn_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            String label = Microsoft.VisualBasic.Interaction.InputBox("PICS label (an HTML meta tag):", "Insert PICS Label");
            if (label != "")
                InsertLabel(fp.ActivePageWindow.Document, label);
        }

        /// <summary>
        ///     Implements the OnDisconnection method of the IDTExtensibility2 interface.
        ///     Receives notification that the Add-in is being unloaded.
        ///   </summary>
        ///   <param term='disconnectMode'>
        ///     Describes how the Add-in is being unloaded.
        ///   </param>
        /// <param term='custom'>Array of parameters that are host application specific.</param>
        /// <seealso class='IDTExtensibility2' />
        public void OnDisconnection(Extensibility.ext_DisconnectMode disconnectMode, ref System.Array custom)
        {

        }

        /// <summary>
        ///      Implements the OnAddInsUpdate method of the IDTExtensibility2 interface.
        ///      Receives notification when the collection of Add-ins has changed.
        ///      </summary>
        ///      <param term='custom'>Array of parameters that are host application specific.</param>
        			/// <seealso class='IDTExtensibility2' />		
        public void OnAddInsUpdate(ref System.Array custom)
        {

        }

        /// <summary>
        ///      Implements the OnStartupComplete method of the IDTExtensibility2 interface.
        ///      Receives notification that the Add-in is being loaded.
        ///   </summary>
        /// <param term='custom'>Array of parameters that are host application specific.</param>
        /// <seealso class='IDTExtensibility2' />
        public void OnStartupComplete(ref System.Array custom)
        {

        }

        /// <summary>
        ///      Implements the OnBeginShutdown method of the IDTExtensibility2 interface.
        ///      Receives notification that the Add-in is being unloaded.
        ///   </summary>
        /// <param term='custom'>Array of parameters that are host application specific.</param>
        /// <seealso class='IDTExtensibility2' />
        public void OnBeginShutdown(ref System.Array custom)
        {

        }

        private void fp_OnPageWindowActivate(Microsoft.Office.Interop.FrontPage.PageWindowEx pPage)
        {
            // The button is usable whenever a page window becomes active.
            e_myBtn.Enabled = true;
        }

        /// <summary>
        /// Outside a site the button is turned off once a page closes. Inside an open site it stays
        /// on until the site itself closes.
        /// </summary>
        private void fp_OnPageClose(Microsoft.Office.Interop.FrontPage.PageWindowEx pPage, ref bool Cancel)
        {
            //Check for activeweb because the event is also fired when a page
            //in a web is being closed
            if(fp.ActiveWeb == null)
                e_myBtn.Enabled = false;
        }

        /// <summary>
        /// Closing a site turns the button off even if other pages are still open.
        /// </summary>
        private void fp_OnWebClose(Microsoft.Office.Interop.FrontPage.WebEx pWeb, ref bool Cancel)
        {
            e_myBtn.Enabled = false;
        }

        /// <summary>
        /// Opening or creating a site turns the button back on.
        /// </summary>
        private void fp_OnWebOpen(Microsoft.Office.Interop.FrontPage.WebEx pWeb)
        {
            e_myBtn.Enabled = true;
        }

        private void fp_OnWebNew(Microsoft.Office.Interop.FrontPage.WebEx pWeb)
        {
            e_myBtn.Enabled = true;
        }
    }
}
