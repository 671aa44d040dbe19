/*
 * Shows a categorized property grid, without its toolbar, and a red bordered label inside one user
 * control, with layout and text applied from the control's resources. The constructor builds both
 * child controls, then changes the grid's help-area colour.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.Windows.Forms;

namespace Garmetec.OpenLDV.ControlPanel
{
	/// <summary>
	/// User control for Properties form
	/// </summary>
	internal class PropertiesFormControl : System.Windows.Forms.UserControl
	{
		public System.Windows.Forms.PropertyGrid propertyGrid;
        /// <summary>
        /// Both fields are created and added to Controls in InitializeComponent, the label first.
        /// </summary>
        public System.Windows.Forms.Label labelUnavailable;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Constructor.
		/// </summary>
		public PropertiesFormControl()
		{
			// This call is required by the WinForm Designer.
			InitializeComponent();
            // Runs after InitializeComponent so this colour replaces the (224, 224, 224) grey set
            // there; placed earlier, it would be overwritten.
            propertyGrid.HelpBackColor = Color.FromArgb(229, 240, 254);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertiesFormControl));
            this.propertyGrid = new System.Windows.Forms.PropertyGrid();
            this.labelUnavailable = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // propertyGrid
            // 
            this.propertyGrid.BackColor = System.Drawing.SystemColors.Control;
            this.propertyGrid.CommandsBackColor = System.Drawing.SystemColors.InactiveCaption;
            resources.ApplyResources(this.propertyGrid, "propertyGrid");
            this.propertyGrid.HelpBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.propertyGrid.Name = "propertyGrid";
            this.propertyGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.propertyGrid.ToolbarVisible = false;
            this.propertyGrid.ViewForeColor = System.Drawing.SystemColors.MenuText;
            // 
            // labelUnavailable
            // 
            resources.ApplyResources(this.labelUnavailable, "labelUnavailable");
            this.labelUnavailable.AutoEllipsis = true;
            this.labelUnavailable.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.labelUnavailable.ForeColor = System.Drawing.Color.Red;
            this.labelUnavailable.Name = "labelUnavailable";
            // 
            // PropertiesFormControl
            // 
            this.Controls.Add(this.labelUnavailable);
            this.Controls.Add(this.propertyGrid);
            this.Name = "PropertiesFormControl";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);

		}
		#endregion

		private void textBox1_TextChanged(object sender, System.EventArgs e)
		{
		}

		private void splitter1_SplitterMoved(object sender, System.Windows.Forms.SplitterEventArgs e) 
        {
		}

	}

}
