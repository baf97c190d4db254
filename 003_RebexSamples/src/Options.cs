/*
 * Shows a dialog that edits a caller-supplied TerminalOptions object in place. The constructor
 * builds the controls, fills the encoding list and both wrap-mode lists, and only then copies the
 * current option values into them, because a selection needs its items to exist. The Encoding
 * property maps between the combo box and an Encoding by code page. When nothing is selected it
 * falls back to the options' own encoding. OK writes every field back into the same object the
 * caller passed and closes the dialog, while Cancel closes without changing it.
 */
using Rebex.TerminalEmulation;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace Rebex.Samples
{
	/// <summary>Dialog for setting the parameters of a terminal emulator, such as <see cref="TerminalOptions.TerminalName"/> and <see cref="TerminalOptions.Encoding"/>.</summary>
	public class Options : Form
	{
		/// <summary>
		/// Creates a new instance of the <see cref="Options"/> dialog.
		/// </summary>
		/// <param name="options">Parameters of a terminal emulator, such as <see cref="TerminalOptions.TerminalName"/> and <see cref="TerminalOptions.Encoding"/>.</param>
		public Options(TerminalOptions options)
		{
			// The same object is kept so that OK can write the edited values back into it.
			_options = options;
			InitializeComponent();
			FillComboBoxes();
			SetFormValues(options);
		}


		/// <summary>
		/// The null check keeps disposal from throwing when no component container was created.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) components.Dispose();
			}
			base.Dispose(disposing);
		}


		#region Generated code.
		/// <summary>
		/// Designer made code.
		/// </summary>
		private void InitializeComponent()
		{
			this.cbEncoding = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.btnOk = new System.Windows.Forms.Button();
			this.txtTerminalName = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.cbForceNonDestructiveBackspace = new System.Windows.Forms.CheckBox();
			this.cbIgnoreSubstituteCharacter = new System.Windows.Forms.CheckBox();
			this.cbImplicitCarriageReturnInLinefeed = new System.Windows.Forms.CheckBox();
			this.label3 = new System.Windows.Forms.Label();
			this.cbAutoWrapMode = new System.Windows.Forms.ComboBox();
			this.label4 = new System.Windows.Forms.Label();
			this.cbBackspaceWrapMode = new System.Windows.Forms.ComboBox();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// cbEncoding
			// 
			this.cbEncoding.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbEncoding.Location = new System.Drawing.Point(120, 32);
			this.cbEncoding.Name = "cbEncoding";
			this.cbEncoding.Size = new System.Drawing.Size(248, 21);
			this.cbEncoding.TabIndex = 1;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(5, 35);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(55, 16);
			this.label2.TabIndex = 23;
			this.label2.Text = "Encoding:";
			// 
			// btnOk
			// 
			this.btnOk.Location = new System.Drawing.Point(232, 152);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(63, 23);
			this.btnOk.TabIndex = 7;
			this.btnOk.Text = "OK";
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// txtTerminalName
			// 
			this.txtTerminalName.Location = new System.Drawing.Point(120, 6);
			this.txtTerminalName.Name = "txtTerminalName";
			this.txtTerminalName.Size = new System.Drawing.Size(248, 20);
			this.txtTerminalName.TabIndex = 0;
			this.txtTerminalName.Text = "";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(5, 9);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(83, 16);
			this.label1.TabIndex = 26;
			this.label1.Text = "Terminal name:";
			// 
			// cbForceNonDestructiveBackspace
			// 
			this.cbForceNonDestructiveBackspace.Location = new System.Drawing.Point(10, 115);
			this.cbForceNonDestructiveBackspace.Name = "cbForceNonDestructiveBackspace";
			this.cbForceNonDestructiveBackspace.Size = new System.Drawing.Size(214, 17);
			this.cbForceNonDestructiveBackspace.TabIndex = 4;
			this.cbForceNonDestructiveBackspace.Text = "Force Non-destructive backspace";
			// 
			// cbIgnoreSubstituteCharacter
			// 
			this.cbIgnoreSubstituteCharacter.Location = new System.Drawing.Point(10, 138);
			this.cbIgnoreSubstituteCharacter.Name = "cbIgnoreSubstituteCharacter";
			this.cbIgnoreSubstituteCharacter.Size = new System.Drawing.Size(214, 17);
			this.cbIgnoreSubstituteCharacter.TabIndex = 5;
			this.cbIgnoreSubstituteCharacter.Text = "Ignore Substitute character";
			// 
			// cbImplicitCarriageReturnInLinefeed
			// 
			this.cbImplicitCarriageReturnInLinefeed.Location = new System.Drawing.Point(10, 161);
			this.cbImplicitCarriageReturnInLinefeed.Name = "cbImplicitCarriageReturnInLinefeed";
			this.cbImplicitCarriageReturnInLinefeed.Size = new System.Drawing.Size(214, 17);
			this.cbImplicitCarriageReturnInLinefeed.TabIndex = 6;
			this.cbImplicitCarriageReturnInLinefeed.Text = "Implicit Carriage return in Linefeed";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(5, 62);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(58, 16);
			this.label3.TabIndex = 33;
			this.label3.Text = "Auto wrap:";
			// 
			// cbAutoWrapMode
			// 
			this.cbAutoWrapMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbAutoWrapMode.Location = new System.Drawing.Point(120, 59);
			this.cbAutoWrapMode.Name = "cbAutoWrapMode";
			this.cbAutoWrapMode.Size = new System.Drawing.Size(109, 21);
			this.cbAutoWrapMode.TabIndex = 2;
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(5, 89);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(90, 16);
			this.label4.TabIndex = 35;
			this.label4.Text = "Backspace wrap:";
			// 
			// cbBackspaceWrapMode
			// 
			this.cbBackspaceWrapMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbBackspaceWrapMode.Location = new System.Drawing.Point(120, 86);
			this.cbBackspaceWrapMode.Name = "cbBackspaceWrapMode";
			this.cbBackspaceWrapMode.Size = new System.Drawing.Size(109, 21);
			this.cbBackspaceWrapMode.TabIndex = 3;
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(304, 152);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(63, 23);
			this.btnCancel.TabIndex = 36;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// Options
			// 
			this.AcceptButton = this.btnOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(378, 187);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.cbBackspaceWrapMode);
			this.Controls.Add(this.cbAutoWrapMode);
			this.Controls.Add(this.cbImplicitCarriageReturnInLinefeed);
			this.Controls.Add(this.cbIgnoreSubstituteCharacter);
			this.Controls.Add(this.cbForceNonDestructiveBackspace);
			this.Controls.Add(this.txtTerminalName);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.cbEncoding);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MinimizeBox = false;
			this.MaximizeBox = false;
			this.ShowInTaskbar = false;
			this.KeyPreview = true;
			this.Name = "Options";
			this.Text = "Properties";
			this.ResumeLayout(false);

		}


		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ComboBox cbEncoding;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.TextBox txtTerminalName;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.CheckBox cbForceNonDestructiveBackspace;
		private System.Windows.Forms.CheckBox cbIgnoreSubstituteCharacter;
		private System.Windows.Forms.CheckBox cbImplicitCarriageReturnInLinefeed;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ComboBox cbAutoWrapMode;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.ComboBox cbBackspaceWrapMode;
		private TerminalOptions _options;
		private System.Windows.Forms.Button btnCancel;

		#endregion


		private void FillComboBoxes()
		{
			for (var i = 0; i < _encodingNames.Length; ++i)
			{
				cbEncoding.Items.Add(new EncodingElement(_encodingNames[i]));
			}

			// Both lists show the AutoWrapMode values, because the backspace setting uses the same
			// enum, as the cast in btnOk_Click shows.
			cbAutoWrapMode.DataSource = Enum.GetValues(typeof(AutoWrapMode));
			cbBackspaceWrapMode.DataSource = Enum.GetValues(typeof(AutoWrapMode));
		}


		private void SetFormValues(TerminalOptions options)
		{
			txtTerminalName.Text = options.TerminalName;
			Encoding = options.Encoding;
			// Selecting by the boxed enum value works because the items of the enum array compare
			// equal to it by value.
			cbAutoWrapMode.SelectedItem = options.AutoWrapMode;
			cbBackspaceWrapMode.SelectedItem = options.BackspaceWrapMode;
			cbForceNonDestructiveBackspace.Checked = options.ForceNondestructiveBackspace;
			cbIgnoreSubstituteCharacter.Checked = options.IgnoreSubstituteCharacter;
			cbImplicitCarriageReturnInLinefeed.Checked = options.ImplicitCarriageReturnInLinefeed;
		}


		private Encoding Encoding
		{
			// With nothing selected, the options' own encoding is kept.
			get { return cbEncoding.SelectedItem == null ? _options.Encoding : ((EncodingElement)cbEncoding.SelectedItem).Encoding; }
			set
			{
				// Clearing the selection first means an encoding that is not in the list leaves
				// nothing selected, and the getter then returns the options' current encoding.
				cbEncoding.SelectedIndex = -1;
				if (value == null) return;
				foreach (EncodingElement el in cbEncoding.Items)
				{
					// Matching by code page rather than by reference finds the entry even when
					// value is a different Encoding instance for the same code page.
					if (el.CodePage == value.CodePage)
					{
						cbEncoding.SelectedItem = el;
						return;
					}
				}
			}
		}


		/// <summary>
		/// Field initializers run before the constructor body, so this list is ready when
		/// FillComboBoxes reads it.
		/// </summary>
		private string[] _encodingNames = EncodingTools.GetEncodingNames();

		#region Encoding Element Class.
		/// <summary>
		/// Wraps an Encoding so that, through ToString, the combo box shows its header name and
		/// display name, for example "utf-8 Unicode (UTF-8)".
		/// </summary>
		private class EncodingElement
		{
			public int CodePage
			{
				get { return _encoding.CodePage; }
			}

			public Encoding Encoding
			{
				get { return _encoding; }
			}

			public EncodingElement(string encodingName)
			{
				_encoding = EncodingTools.GetEncoding(encodingName);
			}

			public override string ToString()
			{
				return string.Format("{0} {1}", _encoding.HeaderName, _encoding.EncodingName);
			}

			private Encoding _encoding;
		}
		#endregion


		private void btnOk_Click(object sender, EventArgs e)
		{
			_options.TerminalName = txtTerminalName.Text;
			_options.Encoding = Encoding;
			// SelectedValue is the enum value itself, because the DataSource is the enum array and
			// no value member is set.
			_options.AutoWrapMode = (AutoWrapMode)cbAutoWrapMode.SelectedValue;
			_options.BackspaceWrapMode = (AutoWrapMode)cbBackspaceWrapMode.SelectedValue;
			_options.ForceNondestructiveBackspace = cbForceNonDestructiveBackspace.Checked;
			_options.IgnoreSubstituteCharacter = cbIgnoreSubstituteCharacter.Checked;
			_options.ImplicitCarriageReturnInLinefeed = cbImplicitCarriageReturnInLinefeed.Checked;
			Close();
		}


		private void btnCancel_Click(object sender, EventArgs e)
		{
			Close();
		}
	}
}
