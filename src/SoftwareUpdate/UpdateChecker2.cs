/*
 * Periodically reports this installation to an update server and enforces the license binding the
 * server returns. A Windows Forms timer starts two foreground threads on each tick: one posts a
 * heartbeat, the other posts an encrypted binding check. Both read the shared clientId. The
 * binding check may replace clientId with a server-supplied value, so later heartbeats send the
 * new one. If the server's serial fails local validation, the saved key is cleared and a dialog is
 * shown.
 */
using System;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using App.Data;
using App.Models;
using App.Users;
using AboutDialog;
using Base64Codec;
using CipherWrappers;
using LicenseCore;
using Responses;
using StringUtilities;
using WebFetch;
using XmlSettings;

namespace SoftwareUpdate
{
    class UpdateChecker2
    {
        internal string clientId;
        /// <summary>
        /// A Windows Forms timer raises Tick on the thread that owns the message loop, so the
        /// checks only run while that loop is pumping.
        /// </summary>
        private System.Windows.Forms.Timer checkTimer;
        private int checkInterval = 60000;
        /// <summary>
        /// Counts ticks so far and drives the back-off schedule in OnTimerTick.
        /// </summary>
        private int tickCount;

        internal UpdateChecker2(string clientId)
        {
            this.clientId = clientId;
            checkTimer = new System.Windows.Forms.Timer();
            checkTimer.Interval = checkInterval;
            checkTimer.Tick += new EventHandler(OnTimerTick);
            checkTimer.Enabled = true;
        }

        /// <summary>
        /// A new interval takes effect for the next wait, so ticks arrive after 60s, then 120s,
        /// 300s, 600s, 840s and 3600s, and every 7200s after the sixth tick.
        /// </summary>
        void OnTimerTick(object sender, EventArgs e)
        {
            tickCount++;
            if (tickCount == 1) checkTimer.Interval = 120000;
            if (tickCount == 2) checkTimer.Interval = 300000;
            if (tickCount == 3) checkTimer.Interval = 600000;
            if (tickCount == 4) checkTimer.Interval = 840000;
            if (tickCount == 5) checkTimer.Interval = 3600000;
            if (tickCount == 6) checkTimer.Interval = 7200000;
            // Both threads are foreground threads, so the process stays alive until each network
            // call and any dialog it opens has finished.
            new Thread(CheckSerialBinding) { IsBackground = false, Priority = ThreadPriority.Normal }.Start();
            if (tickCount < 1) { return; }
            new Thread(SendHeartbeat) { IsBackground = false, Priority = ThreadPriority.Normal }.Start();
        }

        void SendHeartbeat()
        {
            TextHttpClient httpClient = new TextHttpClient(Encoding.UTF8);
            string serverUrl = (string)Bootstrapper.Settings.Decrypt("RAQ2PqU2SZQzlqHCgtHry/CU/VoP+sGUpShQhAzaUfUMolwTyBhkrvqop0Sc/ivvWzOGLtRtQ38HQq2UfJBbdlCw==");
            ModelBase licenseInfo = (ModelBase)MainProgram.UpdateService.GetLicenseInfo();
            // The identity block is Base64 of "clientId|Label|Position" from the current license
            // info.
            string encoded = (string)new TextBase64Codec(Encoding.UTF8).TextToBase64(clientId + "|" + licenseInfo.Label + "|" + licenseInfo.Position.ToString());
            // The fields are pipe-joined, with the product name upper-cased, and the whole value
            // is URL-escaped into the "str" form field.
            string request = "str=" + Uri.EscapeDataString(string.Concat(new string[] { "P4|", Application.ProductName.ToUpper(), "|", Application.ProductVersion.ToString(), "|", encoded }));
            ModelBase response = (ModelBase)httpClient.Post(serverUrl, request);
            // Any reply whose Position is not 1 is ignored.
            if (response.Position != 1) { return; }
            ResponseReader reader = new ResponseReader(response.Label);
            if (!reader.IsValid()) { return; }
            reader.Close();
        }

        void CheckSerialBinding()
        {
            ModelBase bindResult = new ModelBase();
            ModelBase licenseInfo = (ModelBase)MainProgram.UpdateService.GetLicenseInfo();
            // The license state is sent as "Position|Label", the reverse of the heartbeat's order.
            string licenseState = licenseInfo.Position.ToString() + "|" + licenseInfo.Label;
            string payload = BuildBindPayload(GetSerialSegment(), Application.ProductName, clientId, licenseState);
            string request = "cz=snbindcheck&ec=" + Uri.EscapeDataString(payload);
            ModelBase response = (ModelBase)new TextHttpClient(Encoding.UTF8).Post((string)global::AppInfo.UpdateChecker2.GetServerUrl() + "soft_update.aspx", request);
            if (response.Position != 1) { return; }
            XmlSettingsStore store = Bootstrapper.SharedState;
            // The check time is recorded under "_SnCheck" whenever the server answers with
            // Position 1, even if the reply body is empty.
            store.SetString(Application.ProductName, "_SnCheck", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            if (response.Label == "") { return; }
            ResponseReader reader = new ResponseReader(response.Label);
            if (reader.IsValid())
            {
                bindResult.Position = 1;
                reader.Close();
                return;
            }
            // A reply of the form "1|x|SERIAL|NEWID" gives Position 1, serial "SERIAL" and client
            // id "NEWID". At least four pipe-separated fields are indexed, and the first must
            // parse as an integer.
            string[] parts = response.Label.Split("|".ToCharArray());
            bindResult.Position = Convert.ToInt32(parts[0]);
            string serial = parts[2];
            string newClientId = parts[3];
            // A server-issued client id is saved and pushed into the update service so that later
            // requests use it.
            if (newClientId != clientId)
            {
                MainProgram.UpdateService.SaveKey(newClientId);
                MainProgram.UpdateService.licenseKey = newClientId;
                clientId = newClientId;
            }
            LicenseValidator validator = new LicenseValidator();
            string config = (string)validator.LoadConfigText();
            // A serial that validates against the loaded config ends the check with no user-facing
            // effect.
            if (validator.TryValidate(serial, config)) { return; }
            AboutForm form = new AboutForm();
            string message = "";
            // The dialog text depends on whether the stored key segment equals "KEY", compared
            // case-insensitively through ToUpper.
            if (((string)MainProgram.UpdateService.ReadKeySegment()).ToUpper() == "KEY")
            {
                message = (string)Bootstrapper.Settings.Decrypt("RCAwZwkVwo9IzAGVizEUsSOjkkS7b523iGZn1ODwWVhx0atg3gAaBL+o8EdCOtagzaCcYQKHDKGKXdkgX608zb5pIZ27EFqX8M6UYLv6L8E0rnH/AILOBP0mM6PjHSKPmNfVetb+uopOc=");
            }
            else
            {
                message = (string)Bootstrapper.Settings.Decrypt("3C+5IK9Ox/JGWy3XJo/nX5WAj2E3O1aM2aW81N+o15Xhlqhi6suZW4kNRtf2gsaijZzofREcZfZRNdNujoiazOiAoPPaXiGARaH1K0wXYS+V5zpp2t2EQIb1FOoGbi9XkWoZckTQDx8X8=");
            }
            // The saved key is cleared before the dialog is shown, so it is already gone while the
            // dialog is open.
            MainProgram.UpdateService.SaveKey("");
            form.SetInfo(message);
            form.ShowDialog();
        }

        /// <summary>
        /// Builds &lt;root&gt;&lt;acid/&gt;&lt;pn/&gt;&lt;sn/&gt;&lt;snst/&gt;&lt;/root&gt; from
        /// the four arguments in order and returns it DES-encoded through CipherFacade.
        /// </summary>
        string BuildBindPayload(string ret2, string action_bld, string action_val, string action_issue)
        {
            string action_safe_code = "DES_KEY_PLACEHOLDER";
            // Product names longer than 15 characters are cut to 15 with StringHelper.Left before
            // they go into <pn>.
            if (action_bld.Length > 15)
            {
                action_bld = (string)StringHelper.Left(action_bld, 15);
            }
            XmlDocument action_xml_data = new XmlDocument();
            XmlDeclaration action_head = action_xml_data.CreateXmlDeclaration("1.0", "UTF-8", null);
            action_xml_data.AppendChild(action_head);
            XmlElement action_xml_root = action_xml_data.CreateElement("", "root", "");
            action_xml_data.AppendChild(action_xml_root);
            XmlElement action_acid = action_xml_data.CreateElement("acid");
            action_acid.InnerText = ret2;
            action_xml_root.AppendChild(action_acid);
            XmlElement action_xml_pn = action_xml_data.CreateElement("pn");
            action_xml_pn.InnerText = action_bld;
            action_xml_root.AppendChild(action_xml_pn);
            XmlElement action_xml_sn = action_xml_data.CreateElement("sn");
            action_xml_sn.InnerText = action_val;
            action_xml_root.AppendChild(action_xml_sn);
            XmlElement action_xml_snst = action_xml_data.CreateElement("snst");
            action_xml_snst.InnerText = action_issue;
            action_xml_root.AppendChild(action_xml_snst);
            return (string)CipherFacade.CodecWithSalt(action_xml_data.OuterXml, action_safe_code, "des");
        }

        /// <summary>
        /// For a clientId with exactly ten dash-separated parts, such as "a-b-c-d-e-f-g-h-i-j",
        /// returns the third part, here "c". Any other shape yields "".
        /// </summary>
        string GetSerialSegment()
        {
            string cpu_info = "";
            string[] cpucmd = clientId.Split("-".ToCharArray());
            if (cpucmd.Length == 10)
            {
                cpu_info = cpucmd[2].ToString();
            }
            else
            {
                cpu_info = "";
            }
            return cpu_info;
        }
    }
}
