/*
 * Builds a help tree from XML and shows the text of the chosen entry as HTML in an embedded
 * browser. The XML is either passed in directly or downloaded on a worker thread. Both load paths
 * first set the title and height through ApplyHeader. The download path stores the address in
 * helpUrl, and DownloadHelp hands the parsed document or the failure back to the UI thread with
 * Invoke. ShowHelp fills the tree through AddNodes, reveals it and selects the first entry.
 * Selecting an entry writes its title and Tag text into the browser body.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Text;
using System.Xml;
using System.Threading;
using App.Models;
using App.Users;
using VersionHistory;

namespace HelpViewer
{
    public class HelpForm : Form
    {
        private System.ComponentModel.IContainer components;
        private SplitContainer scDef;
        private TreeView treDef;
        private WebBrowser webDef;
        private ImageList imgs;
        private Label lblAbout2;
        private LinkLabel llUrl;
        private Label lblLoading;

        /// <summary>
        /// Static, so every HelpForm instance shares it; LoadFromUrl writes it before starting the
        /// thread that reads it.
        /// </summary>
        private static string helpUrl = "";
        public HelpForm()
        {
            InitializeComponent();
        }

        private void ShowNoHelp()
        {
            // 更新UI界面
            lblLoading.Text = "暂时没有可用的帮助信息.";
            lblLoading.Visible = true;
        }

        public void LoadFromXml( string title, string xml, int height )
        {
            ApplyHeader(title, height);
            // 内存方式打开文档
            XmlDocument doc = new XmlDocument();
            // With no resolver, LoadXml does not fetch external DTDs or entities.
            doc.XmlResolver = null;
            doc.LoadXml(xml);
            ShowHelp(doc);
        }

        //加载URL下的XML文件
        public void LoadFromUrl( string title, string url, int height )
        {
            ApplyHeader(title, height);
            helpUrl = url;
            lblLoading.Visible = true;
            // DownloadHelp hands its result over through Invoke, which needs the handle
            CreateHandle();
            Thread t = new Thread(DownloadHelp);
            t.Priority = ThreadPriority.Normal;
            t.IsBackground = false;
            t.Start();
        }
        /// <summary>
        /// Caps the height at 500, so a request of 650 becomes 500 while 300 is kept. The
        /// {ViewSite} placeholder is replaced only while it is still in the link text.
        /// </summary>
        private void ApplyHeader(string title, int height)
        {
            this.Text = title;
            if (height > 500)
            {
                height = 500;
            }
            Height = height;
            llUrl.Text = llUrl.Text.Replace("{ViewSite}" , AppInfo.UpdateChecker2.SiteName);
        }

        /// <summary>
        /// Runs on the worker thread started by LoadFromUrl. The Label of the HTTP result is parsed
        /// as the help XML. Any exception, from the request or from parsing, leads to ShowNoHelp
        /// instead.
        /// </summary>
        private void DownloadHelp()
        {
            ModelBase res = null;
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                res = new WebFetch.TextHttpClient(Encoding.UTF8).Get(helpUrl);
                doc.LoadXml(res.Label);
                // InvokeRequired is true here only because the handle was created before the
                // thread started.
                if (InvokeRequired)
                {
                    this.Invoke(new MethodInvoker(() => ShowHelp(doc)));
                }
            }
            catch
            {
                if (InvokeRequired)
                    this.Invoke(new MethodInvoker(ShowNoHelp));
            }
        }

        private void ShowHelp(XmlDocument doc)
        {
            AddNodes(null, doc.DocumentElement);
            lblLoading.Visible = false;
            scDef.Visible = true;
            if (treDef.Nodes.Count > 0)
                treDef.SelectedNode = treDef.Nodes[0];
        }
        /// <summary>
        /// Each child element becomes one node, and each child must carry a title attribute. An n
        /// child is a leaf whose Tag holds its inner text. An f child is a folder that is filled by
        /// recursion and keeps a null Tag.
        /// </summary>
        private void AddNodes(TreeNode parent, XmlNode xmlNode)
        {
            int i = 0;
            while (i < xmlNode.ChildNodes.Count )
            {
                TreeNode node = new TreeNode();
                XmlNode n = xmlNode.ChildNodes[i];
                node.Text = n.Attributes["title"].Value;
                if (parent != null)
                    parent.Nodes.Add(node);
                else
                    treDef.Nodes.Add(node);

                if (n.Name == "n")
                {
                    // With no icon attribute, the node shows n and switches to n2 when selected.
                    // With an icon, the same key is used in both states, so the key must match a
                    // name set on imgs.
                    if (n.Attributes["icon"] == null)
                    {
                        node.ImageKey = "n";
                        node.SelectedImageKey = "n2";
                    }
                    else
                    {
                        string icon = n.Attributes["icon"].Value;
                        node.ImageKey = icon;
                        node.SelectedImageKey = icon;
                        // When OemVersion is not empty, history text goes through RebaseChangelog
                        // before it is stored in Tag.
                        if (icon == "history")
                        {
                            if (AppInfo.UpdateChecker2.OemVersion != "")
                                n.InnerText = new ChangelogRewriter().RebaseChangelog(n.InnerText, AppInfo.UpdateChecker2.OemVersion);
                        }
                    }
                    node.Tag = n.InnerText;
                }
                if (n.Name == "f")
                {
                    node.ImageKey = "f";
                    node.SelectedImageKey = "f";
                    AddNodes(node, n);
                    // A folder expands unless expand is exactly "0", so a missing attribute or
                    // expand="1" both expand it.
                    if (n.Attributes["expand"] == null || n.Attributes["expand"].Value != "0")
                    {
                        node.Expand();
                    }
                }
                i++;
            }
        }

        /// <summary>
        /// Writes only once the browser has a body. CRLF pairs become line breaks under a bold
        /// title and a rule.
        /// </summary>
        private void ShowDescription( string title, string text )
        {
            string html = "";
            if ( webDef.Document != null && webDef.Document.Body != null )
            {
                html += "<span style=\"color: #003300; font-size: 11pt;\"><strong>" + title + "</strong></span><hr style=\"height:1px;\">";
                html += "<span style=\"line-height: 20pt;font-size: 11pt;\">" + text.Replace("\r\n", "<br />") + "</span>";
                webDef.Document.Body.InnerHtml = html;
            }
        }

        private void HelpFm_Load(object sender, EventArgs e)
        {

        }

        private void treDef_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Visible stays false while scDef is hidden, so nothing renders before ShowHelp
            // reveals the tree. Folders have no Tag and leave the browser unchanged.
            if (treDef.Visible)
            {
                TreeNode node = e.Node;
                if (node != null)
                if (node.Tag != null)
                    ShowDescription(node.Text, node.Tag.ToString());
            }
        }

        private void webDef_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // ShowDescription does nothing before the blank page has a body, so the current
            // selection is rendered again once about:blank finishes loading.
            if (e.Url.ToString() != "about:blank") return;
            if (treDef.SelectedNode == null) return;
            treDef_AfterSelect(null, new TreeViewEventArgs(treDef.SelectedNode));
        }

        private void llUrl_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Bootstrapper.OpenUrl(llUrl.Text);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }


        /// <summary>
        /// The image key names set here must match the keys that AddNodes assigns.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HelpForm));
            scDef = new SplitContainer();
            treDef = new TreeView();
            webDef = new WebBrowser();
            imgs = new ImageList(components);
            lblAbout2 = new Label();
            llUrl = new LinkLabel();
            lblLoading = new Label();
            ((System.ComponentModel.ISupportInitialize)(scDef)).BeginInit();
            scDef.Panel1.SuspendLayout();
            scDef.Panel2.SuspendLayout();
            scDef.SuspendLayout();
            SuspendLayout();
            // 
            // scDef
            // 
            scDef.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            scDef.Location = new Point(12, 15);
            scDef.Name = "scDef";
            // 
            // scDef.Panel1
            // 
            scDef.Panel1.Controls.Add(treDef);
            // 
            // scDef.Panel2
            // 
            scDef.Panel2.Controls.Add(webDef);
            scDef.Size = new Size(688, 413);
            scDef.SplitterDistance = 289;
            scDef.TabIndex = 1;
            scDef.Visible = false;
            // 
            // treDef
            // 
            treDef.Dock = DockStyle.Fill;
            treDef.ImageIndex = 0;
            treDef.ImageList = imgs;
            treDef.Location = new Point(0, 0);
            treDef.Name = "treDef";
            treDef.SelectedImageIndex = 0;
            treDef.Size = new Size(289, 413);
            treDef.TabIndex = 0;
            treDef.AfterSelect += new TreeViewEventHandler(treDef_AfterSelect);
            // 
            // webDef
            // 
            webDef.AllowWebBrowserDrop = false;
            webDef.Dock = DockStyle.Fill;
            webDef.Location = new Point(0, 0);
            webDef.MinimumSize = new Size(20, 20);
            webDef.Name = "webDef";
            webDef.ScriptErrorsSuppressed = true;
            webDef.Size = new Size(395, 413);
            webDef.TabIndex = 0;
            webDef.Url = new Uri("about:blank", UriKind.Absolute);
            webDef.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(webDef_DocumentCompleted);
            // 
            // imgs
            // 
            imgs.ImageStream = ((ImageListStreamer)(resources.GetObject("imgs.ImageStream")));
            imgs.TransparentColor = Color.Transparent;
            imgs.Images.SetKeyName(0, "n");
            imgs.Images.SetKeyName(1, "n2");
            imgs.Images.SetKeyName(2, "f");
            imgs.Images.SetKeyName(3, "home");
            imgs.Images.SetKeyName(4, "start");
            imgs.Images.SetKeyName(5, "advert");
            imgs.Images.SetKeyName(6, "history");
            // 
            // lblAbout2
            // 
            lblAbout2.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            lblAbout2.AutoSize = true;
            lblAbout2.Enabled = false;
            lblAbout2.Location = new Point(383, 440);
            lblAbout2.Name = "lblAbout2";
            lblAbout2.Size = new Size(143, 12);
            lblAbout2.TabIndex = 15;
            lblAbout2.Text = "其他信息可参考官方网站:";
            // 
            // llUrl
            // 
            llUrl.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            llUrl.LinkColor = Color.Navy;
            llUrl.Location = new Point(532, 440);
            llUrl.Name = "llUrl";
            llUrl.Size = new Size(168, 12);
            llUrl.TabIndex = 14;
            llUrl.TabStop = true;
            llUrl.Text = "http://{ViewSite}";
            llUrl.LinkClicked += new LinkLabelLinkClickedEventHandler(llUrl_LinkClicked);
            // 
            // lblLoading
            // 
            lblLoading.BorderStyle = BorderStyle.FixedSingle;
            lblLoading.Location = new Point(188, 134);
            lblLoading.Name = "lblLoading";
            lblLoading.Size = new Size(331, 55);
            lblLoading.TabIndex = 16;
            lblLoading.Text = "正在下载帮助信息,请稍等...";
            lblLoading.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            lblLoading.Visible = false;
            // 
            // HelpFm
            // 
            AutoScaleDimensions = new SizeF(6F, 12F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new Size(712, 469);
            Controls.Add(lblLoading);
            Controls.Add(lblAbout2);
            Controls.Add(llUrl);
            Controls.Add(scDef);
            Icon = ((Icon)(resources.GetObject("$this.Icon")));
            Name = "HelpFm";
            Text = "使用帮助.";
            Load += new EventHandler(HelpFm_Load);
            scDef.Panel1.ResumeLayout(false);
            scDef.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(scDef)).EndInit();
            scDef.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
