using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ScriptEditor.Model;

namespace ScriptEditor.Forms
{
	/// <summary>
	/// Save File Dialog shown on Rhino close if modified scripts detected in open tabs
	/// </summary>
	internal class SaveModifiedFilesDialog : Form
	{
		private readonly List<ScriptDocument> m_files_to_save;

		/// <summary>
		/// Prompts the user to save all modified scripts
		/// </summary>
		/// <param name="bCalledFromPlugInShutDown">If true, the dialog is shown in the taskbar</param>
		/// <returns>True if no prompt was needed or the user confirmed the dialog</returns>
		public static bool RequestSaveAllModified(bool bCalledFromPlugInShutDown)
		{
			return RequestSaveAllModified(bCalledFromPlugInShutDown, Guid.Empty);
		}
		
		/// <summary>
		/// Shared by every call for the life of the process. It holds the ids of the last set of
		/// scripts the dialog was shown for.
		/// </summary>
		private static List<Guid> m_last_prompt_list;
		/// <summary>
		/// Prompts the user to save all modified scripts
		/// </summary>
		/// <param name="bCalledFromPlugInShutDown">If true, the dialog is shown in the taskbar</param>
		/// <param name="doc_to_skip">Id of the document tha should not be saved</param>
		/// <returns>True if no prompt was needed or the user confirmed the dialog</returns>
		public static bool RequestSaveAllModified(bool bCalledFromPlugInShutDown, Guid doc_to_skip)
		{
			var open_docs = Documents.OpenDocuments;
			if (open_docs == null)
				return true;

			var documents = new List<ScriptDocument>();
			for (int i = 0; i < open_docs.Count; i++)
				if (open_docs[i].Modified)
					documents.Add(open_docs[i]);
			if (documents.Count < 1)
				return true;

			//Remove the doc that shouldn't be saved
			if (doc_to_skip != Guid.Empty)
			{
				for (int i = 0; i < documents.Count; i++)
				{
					if (documents[i].Id == doc_to_skip)
					{
						// Only the first document with that id is removed.
						documents.RemoveAt(i);
						break;
					}
				}
			}
			if (documents.Count < 1)
				return true;
			
			//Limit showing the "save changes" dialog to once for any list of docs to prompt save for
			if (doc_to_skip == Guid.Empty)
			{
				// Same set means equal counts and every current id found in the last list; order
				// does not matter. Last {A,B}, now {B,A}: skip the prompt. Now {A,C}: prompt.
				if (m_last_prompt_list != null && m_last_prompt_list.Count == documents.Count)
				{
					bool matches_last_prompt = true;
					for (int i = 0; i < documents.Count; i++)
					{
						bool found = false;
						Guid currId = documents[i].Id;
						for (int j = 0; j < m_last_prompt_list.Count; j++)
						{
							if (currId == m_last_prompt_list[j])
							{
								found = true;
								break;
							}
						}
						if (!found)
						{
							matches_last_prompt = false;
							break;
						}
					}
					// Reports success without asking, the same as a confirmed dialog.
					if (matches_last_prompt)
						return true; //already prompted this set of modified scripts
				}
				
				//Save off this list of docs for checking the next time the users quit
				m_last_prompt_list = new List<Guid>();
				for (int i = 0; i < documents.Count; i++)
					m_last_prompt_list.Add(documents[i].Id);
			}

			using var form = new SaveModifiedFilesDialog(documents);
			form.ShowInTaskbar = bCalledFromPlugInShutDown;
			if (!form.SetupList())
				return true; //no docs to show
			// Both buttons set OK, so true does not tell saving from discarding. Only closing the
			// window some other way gives false.
			return (form.ShowDialog() == DialogResult.OK);
		}

		#region Form-specific constructors

		/// <summary>
		/// Constructor for SaveModifiedFilesDialog
		/// </summary>
		/// <param name="files"></param>
		public SaveModifiedFilesDialog(List<ScriptDocument> files)
		{
			InitializeComponent();
			m_files_to_save = files;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Fills CheckedListBox with files that should be saved
		/// </summary>
		private bool SetupList()
		{
			// The designer adds placeholder items, so clearing them first keeps each list index
			// equal to its index in m_files_to_save.
			lstFiles.Items.Clear();
			foreach (ScriptDocument doc in m_files_to_save)
			{
				// Every untitled document shows this same name, so they can only be told apart by
				// position.
				string displayName = "~untitled.py";
				string fullpath = doc.FullPath;
				if (!string.IsNullOrEmpty(fullpath))
					displayName = fullpath;
				lstFiles.Items.Add(displayName, true);
			}
			
			return (m_files_to_save.Count > 0);
		}

		#endregion

		#region Events

		/// <summary>
		/// Event that fires when user clicks "Don't Save"
		/// </summary>
		private void CloseAllButtonClickEvent(object sender, EventArgs e)
		{
			DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Event that fires when user clicks "Save"
		/// </summary>
		private void SaveSelectedButtonClickEvent(object sender, EventArgs e)
		{
			for (int i = 0; i < lstFiles.Items.Count; i++)
			{
				if (lstFiles.GetItemChecked(i))
				{
					// This relies on SetupList having added one item per document, in the same
					// order.
					ScriptDocument doc = m_files_to_save[i];
					// The flag is true only for a document that has no path yet.
					Documents.SaveDocument(doc.Id, string.IsNullOrEmpty(doc.FullPath));
				}
			}
			DialogResult = DialogResult.OK;
		}

		#endregion

		#region Windows Form Designer generated code

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TableLayoutPanel TableLayoutPanel1;
		private System.Windows.Forms.Button btnCloseAll;
		private System.Windows.Forms.Button btnSaveSelected;
		private System.Windows.Forms.Label lblInfo;
		private System.Windows.Forms.CheckedListBox lstFiles;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.TableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.btnCloseAll = new System.Windows.Forms.Button();
			this.btnSaveSelected = new System.Windows.Forms.Button();
			this.lblInfo = new System.Windows.Forms.Label();
			this.lstFiles = new System.Windows.Forms.CheckedListBox();
			this.TableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// TableLayoutPanel1
			// 
			this.TableLayoutPanel1.ColumnCount = 4;
			this.TableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
			this.TableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
			this.TableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
			this.TableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
			this.TableLayoutPanel1.Controls.Add(this.btnCloseAll, 3, 0);
			this.TableLayoutPanel1.Controls.Add(this.btnSaveSelected, 2, 0);
			this.TableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.TableLayoutPanel1.Location = new System.Drawing.Point(3, 166);
			this.TableLayoutPanel1.Name = "TableLayoutPanel1";
			this.TableLayoutPanel1.Padding = new System.Windows.Forms.Padding(0, 2, 0, 0);
			this.TableLayoutPanel1.RowCount = 1;
			this.TableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.TableLayoutPanel1.Size = new System.Drawing.Size(574, 32);
			this.TableLayoutPanel1.TabIndex = 0;
			// 
			// btnCloseAll
			// 
			this.btnCloseAll.Dock = System.Windows.Forms.DockStyle.Fill;
			this.btnCloseAll.Location = new System.Drawing.Point(432, 5);
			this.btnCloseAll.Name = "btnCloseAll";
			this.btnCloseAll.Size = new System.Drawing.Size(139, 24);
			this.btnCloseAll.TabIndex = 1;
			this.btnCloseAll.Text = "Don't Save";
			this.btnCloseAll.UseVisualStyleBackColor = true;
			this.btnCloseAll.Click += new System.EventHandler(this.CloseAllButtonClickEvent);
			// 
			// btnSaveSelected
			// 
			this.btnSaveSelected.Dock = System.Windows.Forms.DockStyle.Fill;
			this.btnSaveSelected.Location = new System.Drawing.Point(289, 5);
			this.btnSaveSelected.Name = "btnSaveSelected";
			this.btnSaveSelected.Size = new System.Drawing.Size(137, 24);
			this.btnSaveSelected.TabIndex = 0;
			this.btnSaveSelected.Text = "Save";
			this.btnSaveSelected.UseVisualStyleBackColor = true;
			this.btnSaveSelected.Click += new System.EventHandler(this.SaveSelectedButtonClickEvent);
			// 
			// lblInfo
			// 
			this.lblInfo.Dock = System.Windows.Forms.DockStyle.Top;
			this.lblInfo.Location = new System.Drawing.Point(3, 3);
			this.lblInfo.Name = "lblInfo";
			this.lblInfo.Size = new System.Drawing.Size(574, 20);
			this.lblInfo.TabIndex = 1;
			this.lblInfo.Text = "Modified scripts to be saved:";
			// 
			// lstFiles
			// 
			this.lstFiles.CheckOnClick = true;
			this.lstFiles.ColumnWidth = 150;
			this.lstFiles.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lstFiles.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lstFiles.FormattingEnabled = true;
			this.lstFiles.IntegralHeight = false;
			this.lstFiles.Items.AddRange(new object[] {
				"~1 File #1",
				"~2 File #2",
				"~2 File #2",
				"~2 File #2",
				"~2 File #2",
				"~2 File #2",
				"~2 File #2",
				"~2 File #2",
				"~2 File #2",
				"~2 File #2",
				"~2 File #2",
				"~2 File #2",
				"~2 File #2",
				"~2 File #2"});
			this.lstFiles.Location = new System.Drawing.Point(3, 23);
			this.lstFiles.Name = "lstFiles";
			this.lstFiles.Size = new System.Drawing.Size(574, 143);
			this.lstFiles.TabIndex = 3;
			// 
			// SaveModifiedFilesDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(580, 201);
			this.Controls.Add(this.lstFiles);
			this.Controls.Add(this.lblInfo);
			this.Controls.Add(this.TableLayoutPanel1);
			this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size(800, 2000);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(300, 140);
			this.Name = "SaveModifiedFilesDialog";
			this.Padding = new System.Windows.Forms.Padding(3);
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "EditPythonScript - Save files before exit";
			this.TableLayoutPanel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
