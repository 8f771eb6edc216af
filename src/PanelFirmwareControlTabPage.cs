/*
 * Lets the user turn panel firmware downloads on or off, for one rack port or for all of them, and
 * force panels by sending diagnostic requests through the owning RackUtils form. The list box
 * holds one KeysetHolder per Keyset under the matrix object the form last reported as selected.
 * When the form is not connected or that object has no keysets, the list holds placeholder holders
 * for ports 0 through MaxPorts instead. The form's matrix-selection event refreshes the list, and
 * the list selection decides whether the per-keyset buttons can be used. Each visible button ends
 * in PanelFirmwareDownloadControl or PanelFirmwareDownloadActivate.
 */
#region Using Directives

using System;
using System.Drawing;
using System.Windows.Forms;

using Ems.Comms.ADM;
using Ems.Core;
using Ems.Model.Configuration;

#endregion

namespace RackUtils
{
    // class: PanelFirmwareControlTabPage
    // <summary>
    // Represents a tab page on the RackUtils main window that allows the user to disable
    //  or enable panel downloads for panels plugged into the rack.
    // </summary>
    public class PanelFirmwareControlTabPage : TabPage
    {
	    // --------------------------
	    // Private Constants Follow
	    // --------------------------

        private const int MaxPorts = 1023;

	    // --------------------------
	    // Private Data Members Follow
	    // --------------------------

        // Page controls
        private ListBox _keysetsListBox;
        private Label _keysetsListBoxLabel;
        private Button _disableAllButton;
        private Button _disableSelectedButton;
        private Button _enableSelectedButton;
        private Button _enableAllButton;
        private Button _buttonInBetweenEnableDisableAndActivate;
        private Button _activateButton;

        // Handle to the RackUtils form
        private readonly RackUtils Main;

        private System.ComponentModel.Container components = null;

	    // ----------------------------
	    // Public Functions Follow
	    // ----------------------------

        public PanelFirmwareControlTabPage(RackUtils main)
        {
            // Main is set before the event subscription below, which needs it, and
            // InitializeComponent must run before that subscription and the fill, since it creates
            // the list box they use.
            Main = main;
            InitializeComponent();
            Main.OnMatrixSelectionChanged += HandleMatrixSelectionChanged;
            FillListboxWithFakeKeysets();
            // Called directly to set the starting state of the per-keyset buttons; no item is
            // selected yet, so both start disabled.
            KeysetsListBox_SelectedIndexChanged(this, new EventArgs());
        }

        #region Designer Methods

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            _keysetsListBox = new System.Windows.Forms.ListBox();
            this._keysetsListBoxLabel = new System.Windows.Forms.Label();
            this._disableAllButton = new System.Windows.Forms.Button();
            this._disableSelectedButton = new System.Windows.Forms.Button();
            this._enableSelectedButton = new System.Windows.Forms.Button();
            this._enableAllButton = new System.Windows.Forms.Button();
            this._buttonInBetweenEnableDisableAndActivate = new System.Windows.Forms.Button();
	        this._activateButton = new System.Windows.Forms.Button();
	        this.SuspendLayout();
            //
            // _keysetsListBox
            //
            this._keysetsListBox.Location = new System.Drawing.Point(7, 23);
            this._keysetsListBox.Name = "_keysetsListBox";
            this._keysetsListBox.Size = new System.Drawing.Size(132, 199);
            this._keysetsListBox.TabIndex = 1;
            this._keysetsListBox.SelectedIndexChanged += KeysetsListBox_SelectedIndexChanged;
            //
            // _keysetsListBoxLabel
            // 
            this._keysetsListBoxLabel.Location = new System.Drawing.Point(14, 6);
            this._keysetsListBoxLabel.Name = "_keysetsListBoxLabel";
            this._keysetsListBoxLabel.Size = new System.Drawing.Size(97, 16);
            this._keysetsListBoxLabel.TabIndex = 2;
            this._keysetsListBoxLabel.Text = "Keysets";
	        //
            // _disableAllButton
	        // 
	        this._disableAllButton.Location = new System.Drawing.Point(161, 31);
	        this._disableAllButton.Name = "_disableAllButton";
	        this._disableAllButton.Size = new System.Drawing.Size(109, 23);
	        this._disableAllButton.TabIndex = 3;
	        this._disableAllButton.Text = "Disable All";
	        this._disableAllButton.Click += new System.EventHandler(this.DisableAllButton_Click);
	        //
	        // _disableSelectedButton
	        // 
	        this._disableSelectedButton.Location = new System.Drawing.Point(161, 63);
	        this._disableSelectedButton.Name = "_disableSelectedButton";
	        this._disableSelectedButton.Size = new System.Drawing.Size(109, 23);
	        this._disableSelectedButton.TabIndex = 4;
	        this._disableSelectedButton.Text = "Disable Selected";
	        this._disableSelectedButton.Click += new System.EventHandler(this.DisableSelectedButton_Click);
	        //
            // _enableSelectedButton
	        // 
	        this._enableSelectedButton.Location = new System.Drawing.Point(161, 95);
	        this._enableSelectedButton.Name = "_enableSelectedButton";
	        this._enableSelectedButton.Size = new System.Drawing.Size(109, 23);
	        this._enableSelectedButton.TabIndex = 4;
	        this._enableSelectedButton.Text = "Enable Selected";
	        this._enableSelectedButton.Click += new System.EventHandler(this.EnableSelectedButton_Click);
	        //
	        // _enableAllButton
	        // 
	        this._enableAllButton.Location = new System.Drawing.Point(161, 127);
	        this._enableAllButton.Name = "_enableAllButton";
	        this._enableAllButton.Size = new System.Drawing.Size(109, 23);
	        this._enableAllButton.TabIndex = 3;
	        this._enableAllButton.Text = "Enable All";
	        this._enableAllButton.Click += new System.EventHandler(this.EnableAllButton_Click);
	        //
            // _buttonInBetweenEnableDisableAndActivate
	        // 
	        this._buttonInBetweenEnableDisableAndActivate.Location = new System.Drawing.Point(161, 159);
	        this._buttonInBetweenEnableDisableAndActivate.Name = "_buttonInBetweenEnableDisableAndActivate";
	        this._buttonInBetweenEnableDisableAndActivate.Size = new System.Drawing.Size(109, 23);
	        this._buttonInBetweenEnableDisableAndActivate.TabIndex = 3;
	        this._buttonInBetweenEnableDisableAndActivate.Text = "SPACER";
            this._buttonInBetweenEnableDisableAndActivate.Visible = false;
	        //
	        // _activateButton
	        // 
	        this._activateButton.Location = new System.Drawing.Point(161, 191);
	        this._activateButton.Name = "_activateButton";
	        this._activateButton.Size = new System.Drawing.Size(109, 23);
	        this._activateButton.TabIndex = 3;
            this._activateButton.Text = "Force Panels";
	        this._activateButton.Click += new System.EventHandler(this.ActivateButton_Click);
            //
            // PanelFirmwareControlTabPage
	        // 
	        this.ClientSize = new System.Drawing.Size(430, 237);
            this.Controls.Add(this._disableSelectedButton);
            this.Controls.Add(this._disableAllButton);
	        this.Controls.Add(this._keysetsListBox);
	        this.Controls.Add(this._keysetsListBoxLabel);
	        this.Controls.Add(this._enableSelectedButton);
	        this.Controls.Add(this._enableAllButton);
	        this.Controls.Add(this._buttonInBetweenEnableDisableAndActivate);
	        this.Controls.Add(this._activateButton);
	        this.Name = "PanelFirmwareControlTabPage";
	        this.Text = "Panel Firmware Control";
	        this.ResumeLayout(false);
        }

        #endregion

        private void DisableAllButton_Click(object sender, EventArgs e)
        {
            DisableAllPanelDownloads();
        }

        private void DisableSelectedButton_Click(object sender, EventArgs e)
        {
            // SelectedItem is null when nothing is selected, so the as-cast and null check make
            // the click do nothing; otherwise the keyset's port is sent as both start and end,
            // which is a one-port range.
            var keyset = _keysetsListBox.SelectedItem as KeysetHolder;
            if (keyset != null)
                PanelFirmwareDownloadControl(keyset.PortNumber, keyset.PortNumber, false);
        }

        private void EnableSelectedButton_Click(object sender, EventArgs e)
        {
            var keyset = _keysetsListBox.SelectedItem as KeysetHolder;
            if (keyset != null)
                PanelFirmwareDownloadControl(keyset.PortNumber, keyset.PortNumber, true);
        }
 
        private void EnableAllButton_Click(object sender, EventArgs e)
        {
            EnableAllPanelDownloads();
        }

        public void ActivateButton_Click(object sender, EventArgs e)
        {
            PanelFirmwareDownloadActivate();
        }
        #region Private Methods

        /// <summary>
        /// Disable Selected and Enable Selected can be used only while at least one list item is
        /// selected.
        /// </summary>
        private void KeysetsListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_keysetsListBox.SelectedItems.Count > 0)
            {
                _disableSelectedButton.Enabled = true;
                _enableSelectedButton.Enabled = true;
            } 
            else
            {
                _disableSelectedButton.Enabled = false;
                _enableSelectedButton.Enabled = false;
            }
        }

        private void HandleMatrixSelectionChanged(ConfigurationModelObject o)
        {
            _keysetsListBox.Items.Clear();
            // Clearing the items drops any selection, so the buttons are refreshed at once and
            // both are disabled.
            KeysetsListBox_SelectedIndexChanged(o, new EventArgs());
            // Real keysets are listed only when the form reports a service connection and the
            // object has at least one Keyset descendant; in every other case the early return is
            // skipped and placeholders fill the list.
            if (Main.ConnectedToService)
            {
                ModelObject[] keysets = o.GetDeepChildrenOfType(typeof(Keyset));
                if (keysets.Length > 0)
                {
                    Keyset keyset;
                    foreach (ModelObject mo in keysets)
                    {
                        keyset = (Keyset) mo;
                        _keysetsListBox.Items.Add(new KeysetHolder(keyset));
                    }
                    return;
                }
            }
            FillListboxWithFakeKeysets();
        }

        private void FillListboxWithFakeKeysets()
        {
            // The bound is inclusive, so with MaxPorts at 1023 this adds 1024 holders, one for
            // each port from 0 through 1023.
            for (int i = 0; i <= MaxPorts; i++)
                _keysetsListBox.Items.Add(new KeysetHolder(i));
        }

        #endregion

        public void PanelFirmwareDownloadControl( int startPort, int endPort, bool enabled )
        {
            // The port range is cast to ushort, followed by a flag of 1 for enable or 0 for
            // disable and a fixed trailing 0.
            Main.SendDiagnosticRequest(DiagnosticCode.RackPanelControl, (ushort)startPort, (ushort)endPort, (ushort)( enabled ? 1 : 0 ), 0);
        }

        public void PanelFirmwareDownloadActivate()
        {
            Main.SendDiagnosticRequest(DiagnosticCode.RackPanelActivate);
        }

        public void DisableAllPanelDownloads()
        {
            // Covers the same 0 to MaxPorts range that the placeholder list shows.
            PanelFirmwareDownloadControl(0, MaxPorts, false);
        }


        public void EnableAllPanelDownloads()
        {
            PanelFirmwareDownloadControl(0, MaxPorts, true);
        }
    }
}
