/*
 * Builds a skin picker: on load it fills the tool strip with nine image buttons tagged 1 to 9, and
 * a click reports that number through the skin changer before giving its engine the matching skin
 * bytes as SkinStream. The bordered label instead reports 0 and clears SkinStream. SetSkinHost
 * must be called before any click, because every handler that acts on a choice dereferences
 * skinChanger.
 */
namespace App.SkinDemo
{
    using System;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;
    using telraRen.Cos.Properties;
    using SkinHost;

    internal partial class MainForm : Form
    {
        /// <summary>
        /// Set only by SetSkinHost and null until then, so a click before that call throws a
        /// NullReferenceException.
        /// </summary>
        private SkinChanger skinChanger;

        internal MainForm()
        {
            this.InitializeComponent();
        }

        internal void SetSkinHost(SkinChanger skinChanger)
        {
            this.skinChanger = skinChanger;
        }

        private void OnFormLoad(object sender, EventArgs e)
        {
            // The strip stays hidden while its buttons are added and is shown again once all nine
            // are in.
            this.skinToolStrip.Visible = false;
            // Each button image is decoded from a resource byte array through a MemoryStream. The
            // array order sets both the order in the flow layout and the tag each button gets
            // below.
            ToolStripButton[] buttonArray = new ToolStripButton[] { new ToolStripButton(Image.FromStream(new MemoryStream(Resources.Payload1()))), new ToolStripButton(Image.FromStream(new MemoryStream(Resources.Payload2()))), new ToolStripButton(Image.FromStream(new MemoryStream(Resources.Payload3()))), new ToolStripButton(Image.FromStream(new MemoryStream(Resources.Payload4()))), new ToolStripButton(Image.FromStream(new MemoryStream(Resources.Payload5()))), new ToolStripButton(Image.FromStream(new MemoryStream(Resources.Payload6()))), new ToolStripButton(Image.FromStream(new MemoryStream(Resources.Payload7()))), new ToolStripButton(Image.FromStream(new MemoryStream(Resources.Payload8()))), new ToolStripButton(Image.FromStream(new MemoryStream(Resources.Payload9())))
             };
            // Tags are stored as boxed ints, and OnSkinItemClicked unboxes them with an (int)
            // cast, so they must stay int.
            buttonArray[0].Tag = 1;
            buttonArray[1].Tag = 2;
            buttonArray[2].Tag = 3;
            buttonArray[3].Tag = 4;
            buttonArray[4].Tag = 5;
            buttonArray[5].Tag = 6;
            buttonArray[6].Tag = 7;
            buttonArray[7].Tag = 8;
            buttonArray[8].Tag = 9;
            foreach (ToolStripButton button in buttonArray)
            {
                this.skinToolStrip.Items.Add(button);
            }
            this.skinToolStrip.Visible = true;
        }

        private void OnSkinItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            int tag = (int) e.ClickedItem.Tag;
            // The number is reported before the stream is assigned, so handlers of that event run
            // while the engine still holds the previous skin.
            this.skinChanger.RaiseSkinChanged(tag);
            // For example, tag 3 assigns Sample3. A tag outside 1 to 9 is still reported but
            // leaves SkinStream unchanged.
            if (tag == 1)
            {
                this.skinChanger.Engine.SkinStream = new MemoryStream(Resources.Sample1());
            }
            else if (tag == 2)
            {
                this.skinChanger.Engine.SkinStream = new MemoryStream(Resources.Sample2());
            }
            else if (tag == 3)
            {
                this.skinChanger.Engine.SkinStream = new MemoryStream(Resources.Sample3());
            }
            else if (tag == 4)
            {
                this.skinChanger.Engine.SkinStream = new MemoryStream(Resources.Sample4());
            }
            else if (tag == 5)
            {
                this.skinChanger.Engine.SkinStream = new MemoryStream(Resources.Sample5());
            }
            else if (tag == 6)
            {
                this.skinChanger.Engine.SkinStream = new MemoryStream(Resources.Sample6());
            }
            else if (tag == 7)
            {
                this.skinChanger.Engine.SkinStream = new MemoryStream(Resources.Sample7());
            }
            else if (tag == 8)
            {
                this.skinChanger.Engine.SkinStream = new MemoryStream(Resources.Sample8());
            }
            else if (tag == 9)
            {
                this.skinChanger.Engine.SkinStream = new MemoryStream(Resources.Sample9());
            }
        }

        private void ResetToDefaultSkin(object sender, EventArgs e)
        {
            // 0 marks the default look, next to 1 to 9 for the bundled skins, and a null stream
            // leaves the engine with no skin data.
            this.skinChanger.RaiseSkinChanged(0);
            this.skinChanger.Engine.SkinStream = null;
        }

        private void OnDefaultLabelClick(object sender, EventArgs e)
        {
            this.ResetToDefaultSkin(sender, e);
        }

        private void OnDefaultLabelMouseEnter(object sender, EventArgs e)
        {
            // The sunken border on hover and the single border restored on leave give the label
            // button-like feedback.
            this.defaultLabel.BorderStyle = BorderStyle.Fixed3D;
        }

        private void OnDefaultLabelMouseLeave(object sender, EventArgs e)
        {
            this.defaultLabel.BorderStyle = BorderStyle.FixedSingle;
        }
    }
}
