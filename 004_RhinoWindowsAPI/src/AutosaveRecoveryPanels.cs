/*
 * Defines two panels that describe recovery choices, both built on GradientHighlightPanel, which
 * hides their child controls and paints the labels and images itself.
 * AutosaveRecoveryAllFilesPanel shows an arrow, a title and a description, and its text properties
 * write straight to those labels. AutosaveRecoveryFilePanel summarises one document: assigning
 * Filename reads its name, folder, last write time and size from disk into labels. The caller sets
 * Thumbnail, Title, Subtitle and Note separately.
 */
using System.Windows.Forms;

namespace Rhino.WindowsAPI
{
  /// <summary>
  /// This panel contains a labels to represent something extra for us at the end of the file recovery list:
  /// open all files in all new sessions...
  /// </summary>
  internal class AutosaveRecoveryAllFilesPanel : GradientHighlightPanel
  {
    // collection of added labels and controls:
    private System.ComponentModel.IContainer components;
    private Label m_labelOpenAllTitle;
    private PictureBox pictureBox8;
    private Label m_labelAllFilesDescription;
    #region constructors

    /// <summary>
    /// InitializeComponent has to run before Title or Subtitle are used, because it creates the
    /// labels they wrap.
    /// </summary>
    public AutosaveRecoveryAllFilesPanel()
      : base()
    {
      InitializeComponent();
    }
    #endregion

    public string Title
    {
      get { return m_labelOpenAllTitle.Text; }
      set { m_labelOpenAllTitle.Text = value; }
    }

    public string Subtitle
    {
      get { return m_labelAllFilesDescription.Text; }
      set { m_labelAllFilesDescription.Text = value; }
    }

    // Called when the panel is loaded by the parent form.
    private void AutosaveRecoveryAllFilesPanel_Load(object sender, System.EventArgs e)
    {
    }

    #region Designer generated code

    /// Clean up any resources being used.
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      m_labelOpenAllTitle = new System.Windows.Forms.Label();
      m_labelAllFilesDescription = new System.Windows.Forms.Label();
      pictureBox8 = new System.Windows.Forms.PictureBox();
      ((System.ComponentModel.ISupportInitialize)(pictureBox8)).BeginInit();
      this.SuspendLayout();
      // 
      // m_labelOpenAllTitle
      // 
      m_labelOpenAllTitle.AutoSize = true;
      m_labelOpenAllTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      m_labelOpenAllTitle.ForeColor = System.Drawing.Color.DarkBlue;
      m_labelOpenAllTitle.Location = new System.Drawing.Point(28, 8);
      m_labelOpenAllTitle.Name = "m_labelOpenAllTitle";
      m_labelOpenAllTitle.Size = new System.Drawing.Size(63, 20);
      m_labelOpenAllTitle.TabIndex = 20;
      m_labelOpenAllTitle.Text = "All Files";
      // 
      // m_labelAllFilesDescription
      // 
      m_labelAllFilesDescription.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
      m_labelAllFilesDescription.Location = new System.Drawing.Point(30, 28);
      m_labelAllFilesDescription.Name = "m_labelAllFilesDescription";
      m_labelAllFilesDescription.Size = new System.Drawing.Size(299, 48);
      m_labelAllFilesDescription.TabIndex = 21;
      m_labelAllFilesDescription.Text = "Emergency Save File and Recovered File will be opened in additional sessions of R" +
    "hino.";
      // 
      // pictureBox8
      // 
      pictureBox8.Image = global::Rhino.WindowsAPI.Properties.Resources.rightarrow_alpha;
      pictureBox8.InitialImage = null;
      pictureBox8.Location = new System.Drawing.Point(7, 10);
      pictureBox8.Name = "pictureBox8";
      pictureBox8.Size = new System.Drawing.Size(22, 20);
      pictureBox8.TabIndex = 19;
      pictureBox8.TabStop = false;
      // 
      // AutosaveRecoveryAllFilesPanel
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(m_labelOpenAllTitle);
      this.Controls.Add(pictureBox8);
      this.Controls.Add(m_labelAllFilesDescription);
      this.Name = "AutosaveRecoveryAllFilesPanel";
      this.Padding = new System.Windows.Forms.Padding(7);
      this.Size = new System.Drawing.Size(339, 83);
      Load += new System.EventHandler(AutosaveRecoveryAllFilesPanel_Load);
      ((System.ComponentModel.ISupportInitialize)(pictureBox8)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion
  }

  /// <summary>
  /// This panel contains a layout for think summaries of a rhino document:
  /// 1: filename
  /// 2: folder
  /// 3: thumbnail
  /// 4: modified date
  /// 5: filesize
  /// </summary>
  internal class AutosaveRecoveryFilePanel : GradientHighlightPanel
  {
    #region constructors

    public AutosaveRecoveryFilePanel()
      : base()
    {
      InitializeComponent();
    }
    #endregion

    private string m_filename;
    private System.ComponentModel.IContainer components;
    private Label labelNote;
    private Label labelTitle;
    private PictureBox pictureBox2;
    private PictureBox pictureBoxThumbnail;
    private Label labelFileFolder;
    private Label labelSubtitle;
    private Label labelFileName;
    private Label labelFileSize;
    private Label labelFileModified;

    #region properties

    /// <summary>
    /// A path that does not exist throws FileNotFoundException before any field or label changes,
    /// so the previous filename and its labels remain.
    /// </summary>
    public string Filename
    {
      get { return m_filename; }
      set
      {
        if (!System.IO.File.Exists(value))
          throw new System.IO.FileNotFoundException(value);

        m_filename = value;
        labelFileName.Text = System.IO.Path.GetFileName(value);
        labelFileFolder.Text = System.IO.Path.GetDirectoryName(value);

        // The date and size texts come from the Formatting helpers. The size label receives only
        // the formatted length.
        System.DateTime lwt = System.IO.File.GetLastWriteTime(value);
        labelFileModified.Text = "Modified: " + Formatting.FriendlyDateFormat(lwt);

        // A FileInfo is created here only to read Length in bytes.
        System.IO.FileInfo finfo = new System.IO.FileInfo(value);
        labelFileSize.Text = Formatting.FriendlyFilesizeFormat(finfo.Length);
      }
    }

    public System.Drawing.Image Thumbnail
    {
      get { return pictureBoxThumbnail.Image; }
      set { pictureBoxThumbnail.Image = value; }
    }

    public string Title
    {
      get { return labelTitle.Text; }
      set { labelTitle.Text = value; }
    }

    public string Subtitle
    {
      get { return labelSubtitle.Text; }
      set { labelSubtitle.Text = value; }
    }

    /// <summary>
    /// Filename never sets Note, so its design-time text remains until the caller replaces it.
    /// </summary>
    public string Note
    {
      get { return labelNote.Text; }
      set { labelNote.Text = value; }
    }
    #endregion

    #region Designer generated code

    /// Clean up any resources being used.
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Sets each label's position, size and font. The base panel paints label text at these
    /// locations and bounds, so changing a control here moves or clips its drawn text.
    /// </summary>
    private void InitializeComponent()
    {
      labelNote = new System.Windows.Forms.Label();
      labelTitle = new System.Windows.Forms.Label();
      labelFileFolder = new System.Windows.Forms.Label();
      labelSubtitle = new System.Windows.Forms.Label();
      labelFileName = new System.Windows.Forms.Label();
      labelFileSize = new System.Windows.Forms.Label();
      labelFileModified = new System.Windows.Forms.Label();
      pictureBox2 = new System.Windows.Forms.PictureBox();
      pictureBoxThumbnail = new System.Windows.Forms.PictureBox();
      ((System.ComponentModel.ISupportInitialize)(pictureBox2)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(pictureBoxThumbnail)).BeginInit();
      this.SuspendLayout();
      // 
      // labelNote
      // 
      labelNote.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
      labelNote.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      labelNote.Location = new System.Drawing.Point(156, 114);
      labelNote.Name = "labelNote";
      labelNote.Size = new System.Drawing.Size(246, 13);
      labelNote.TabIndex = 21;
      labelNote.Text = "This is the newest version of your file.";
      // 
      // labelTitle
      // 
      labelTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
      labelTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      labelTitle.ForeColor = System.Drawing.Color.DarkBlue;
      labelTitle.Location = new System.Drawing.Point(28, 8);
      labelTitle.Name = "labelTitle";
      labelTitle.Size = new System.Drawing.Size(374, 20);
      labelTitle.TabIndex = 4;
      labelTitle.Text = "Emergency Save File";
      // 
      // labelFileFolder
      // 
      labelFileFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
      labelFileFolder.ForeColor = System.Drawing.Color.DarkBlue;
      labelFileFolder.Location = new System.Drawing.Point(156, 67);
      labelFileFolder.Name = "labelFileFolder";
      labelFileFolder.Size = new System.Drawing.Size(246, 13);
      labelFileFolder.TabIndex = 19;
      labelFileFolder.Text = "(C:\\Users\\You\\Desktop\\EmergencySave.3dm)";
      // 
      // labelSubtitle
      // 
      labelSubtitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
      labelSubtitle.Location = new System.Drawing.Point(30, 30);
      labelSubtitle.Name = "labelSubtitle";
      labelSubtitle.Size = new System.Drawing.Size(372, 13);
      labelSubtitle.TabIndex = 5;
      labelSubtitle.Text = "Open the file Rhino saved when it closed unexpectedly.";
      // 
      // labelFileName
      // 
      labelFileName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
      labelFileName.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      labelFileName.Location = new System.Drawing.Point(156, 50);
      labelFileName.Name = "labelFileName";
      labelFileName.Size = new System.Drawing.Size(246, 16);
      labelFileName.TabIndex = 6;
      labelFileName.Text = "EmergencySave.3dm";
      // 
      // labelFileSize
      // 
      labelFileSize.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
      labelFileSize.Location = new System.Drawing.Point(156, 83);
      labelFileSize.Name = "labelFileSize";
      labelFileSize.Size = new System.Drawing.Size(246, 13);
      labelFileSize.TabIndex = 7;
      labelFileSize.Text = "Size: 362 MB";
      // 
      // labelFileModified
      // 
      labelFileModified.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
      labelFileModified.Location = new System.Drawing.Point(156, 99);
      labelFileModified.Name = "labelFileModified";
      labelFileModified.Size = new System.Drawing.Size(246, 13);
      labelFileModified.TabIndex = 8;
      labelFileModified.Text = "Modified: 1 minute ago";
      // 
      // pictureBox2
      // 
      pictureBox2.Image = global::Rhino.WindowsAPI.Properties.Resources.rightarrow_alpha;
      pictureBox2.InitialImage = null;
      pictureBox2.Location = new System.Drawing.Point(7, 10);
      pictureBox2.Name = "pictureBox2";
      pictureBox2.Size = new System.Drawing.Size(22, 20);
      pictureBox2.TabIndex = 2;
      pictureBox2.TabStop = false;
      // 
      // pictureBoxThumbnail
      // 
      pictureBoxThumbnail.Location = new System.Drawing.Point(33, 50);
      pictureBoxThumbnail.Name = "pictureBoxThumbnail";
      pictureBoxThumbnail.Size = new System.Drawing.Size(117, 80);
      pictureBoxThumbnail.TabIndex = 3;
      pictureBoxThumbnail.TabStop = false;
      // 
      // AutosaveRecoveryFilePanel
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(labelNote);
      this.Controls.Add(labelTitle);
      this.Controls.Add(pictureBoxThumbnail);
      this.Controls.Add(pictureBox2);
      this.Controls.Add(labelFileModified);
      this.Controls.Add(labelFileSize);
      this.Controls.Add(labelFileFolder);
      this.Controls.Add(labelFileName);
      this.Controls.Add(labelSubtitle);
      this.Margin = new System.Windows.Forms.Padding(7);
      this.Name = "AutosaveRecoveryFilePanel";
      this.Size = new System.Drawing.Size(405, 143);
      ((System.ComponentModel.ISupportInitialize)(pictureBox2)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(pictureBoxThumbnail)).EndInit();
      this.ResumeLayout(false);

    }
    #endregion

  }
}
