/*
 * Shows a tool window for stepping through a Python script: the source file with the caret on the
 * current line, plus the variables of the current frame. It then blocks in a Rhino command-line
 * prompt until the user chooses an action. A single static form is reused across steps, and its
 * last position and size are restored when a new one is created. Each toolbar button or F5/F10/F11
 * key stores a StepResult and sends Rhino an empty keystroke followed by Enter, which completes
 * the waiting prompt so ShowDebugDialog returns that result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ICSharpCode.TextEditor;
using ScriptEditor.Model;
using IronPython.Runtime.Exceptions;
using System.Text;

namespace ScriptEditor.Forms
{
  class DebuggerForm : Form
  {
    #region *** data ***
    /// <summary>
    /// Holds the frame passed to the most recent ShowDebugDialog call.
    /// </summary>
    static TraceBackFrame m_frame;
    /// <summary>
    /// Set by the button and key handlers just before the prompt completes, and not reset between
    /// steps, so a prompt ended some other way returns the previous choice.
    /// </summary>
    RhinoDLR_Python.StepResult m_result;
    /// <summary>
    /// Saved on every close; stays Empty until the first close, and after that it positions each
    /// newly created form.
    /// </summary>
    private static Rectangle m_previous = Rectangle.Empty;
    #endregion
    #region --- constructor ---

    static DebuggerForm m_dbg_form;

    /// <summary>
    /// Acts only on a visible form; a hidden form stays referenced and is reused.
    /// </summary>
    public static void KillDebugDialog()
    {
      if (m_dbg_form != null && m_dbg_form.Visible)
      {
        m_dbg_form.Close();
        m_dbg_form = null;
      }
    }

    /// <summary>
    /// Main entry point for showing the debug dialog
    /// </summary>
    /// <param name="frame"></param>
    /// <param name="path"></param>
    /// <param name="line"></param>
    public static RhinoDLR_Python.StepResult ShowDebugDialog(TraceBackFrame frame, string path, int line)
    {
      bool reuse = false;

      // A form the user closed is disposed, so a new one is created and placed where the last one
      // closed.
      if (m_dbg_form == null || m_dbg_form.IsDisposed)
      {
        // do not reuse - start over
        m_dbg_form = new DebuggerForm();
        if (!m_previous.IsEmpty)
        {
          // restore form position
          m_dbg_form.StartPosition = FormStartPosition.Manual;
          m_dbg_form.Location = new Point(m_previous.X, m_previous.Y);
          m_dbg_form.Size = m_previous.Size;
        }
      }
      else
      {
        reuse = true;
      }

      m_dbg_form.LoadSource(path, line);
      m_dbg_form.Text = path;
      m_dbg_form.m_variables.SetTracebackFrame(frame);
      m_frame = frame;

      // A reused form is just made visible again; a new form is shown owned by Rhino's main
      // window.
      if (reuse)
      {
        m_dbg_form.Visible = true;
      }
      else
      {
        m_dbg_form.Show(Rhino.RhinoApp.MainWindow());
      }
      m_dbg_form.Focus();

      var go = new Rhino.Input.Custom.GetString();
      go.SetCommandPrompt("<python debug>");
      go.AcceptNothing(true);

      //*** IMPORTANT ***
      //*** see Rhino forum thread "GetString as dialog box" ***
      // since the Python debug dialog does not play by the normal
      // rules, SetCommandPromp + AcceptNothing + Get will automatically
      // eat all WM_KEYDOWN message passed to Rhino.  This trick will
      // allow the message to pass through
      go.EnableTransparentCommands(false);

      // Blocks here while Rhino keeps processing messages, and returns once a handler sends Enter.
      go.Get();

      // return the m_result
      return m_dbg_form.m_result;
    }
    #endregion

    #region --- user interface ---
    private ToolStrip  m_toolstrip;
    private SplitContainer m_splitcontainer;
    private ICSharpCode.TextEditor.TextEditorControl m_text_editor;
    private Controls.DebugVariableList m_variables;

    private void LoadSource(string path, int line)
    {
      // The file is reloaded and set read-only only when the path changes; the caret moves on
      // every step.
      if (m_text_editor.FileName != path)
      {
        m_text_editor.LoadFile(path);
        m_text_editor.Document.ReadOnly = true;
      }

      line--;
      ICSharpCode.TextEditor.TextLocation pos = new ICSharpCode.TextEditor.TextLocation(0, line); 
      m_text_editor.ActiveTextAreaControl.Caret.Position = pos;
    }

    private void DebuggerForm_FormClosing(object sender, FormClosingEventArgs e)
    {
      // The bounds are recorded on every close and applied the next time ShowDebugDialog has to
      // create a new form.
      m_previous = new Rectangle(Location, Size);
    }

    #endregion
    #region --- buttons/keys ---
    /// <summary>
    /// Stop single stepping and let the program continue.
    /// </summary>
    private void m_tsbContinue_Click(object sender, EventArgs e)
    {
      m_result = RhinoDLR_Python.StepResult.Continue;
      Rhino.RhinoApp.SendKeystrokes("", true);
    }

    private void m_tsbStepInto_Click(object sender, EventArgs e)
    {
      m_result = RhinoDLR_Python.StepResult.StepIn;
      Rhino.RhinoApp.SendKeystrokes("", true);
    }

    private void m_tsbStepOver_Click(object sender, EventArgs e)
    {
      m_result = RhinoDLR_Python.StepResult.StepOver;
      Rhino.RhinoApp.SendKeystrokes("", true);
    }

    private void m_tsbStepOut_Click(object sender, EventArgs e)
    {
      m_result = RhinoDLR_Python.StepResult.StepOut;
      Rhino.RhinoApp.SendKeystrokes("", true);
    }

    private void m_tsbStop_Click(object sender, EventArgs e)
    {
      // Stop returns Break to the code that called ShowDebugDialog.
      m_result = RhinoDLR_Python.StepResult.Break;
      Rhino.RhinoApp.SendKeystrokes("", true);
    }

    private void DebuggerForm_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
    {
      if( e.KeyCode == Keys.F5)
      {
        m_result = RhinoDLR_Python.StepResult.Continue;
        Rhino.RhinoApp.SendKeystrokes("", true);
      }
      if( e.KeyCode == Keys.F10 )
      {
        m_result = RhinoDLR_Python.StepResult.StepOver;
        Rhino.RhinoApp.SendKeystrokes("", true);
      }
      if( e.KeyCode == Keys.F11 )
      {
        m_result = RhinoDLR_Python.StepResult.StepIn;
        Rhino.RhinoApp.SendKeystrokes("", true);
      }
    }

    /// <summary>
    /// KeyPreview is on, so the form sees F5, F10 and F11 before the focused editor; Handled keeps
    /// the key from reaching the editor.
    /// </summary>
    private void DebuggerForm_KeyDown(object sender, KeyEventArgs e)
    {
      if( e.KeyCode == Keys.F5)
      {
        m_result = RhinoDLR_Python.StepResult.Continue;
        e.Handled = true;
        Rhino.RhinoApp.SendKeystrokes("", true);
      }
      if( e.KeyCode == Keys.F10 )
      {
        m_result = RhinoDLR_Python.StepResult.StepOver;
        e.Handled = true;
        Rhino.RhinoApp.SendKeystrokes("", true);
      }
      if( e.KeyCode == Keys.F11 )
      {
        m_result = RhinoDLR_Python.StepResult.StepIn;
        e.Handled = true;
        Rhino.RhinoApp.SendKeystrokes("", true);
      }
    }
    #endregion

    #region --- winform designer ---
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private IContainer components;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose( bool disposing )
    {
      if( disposing && (components != null) )
      {
        components.Dispose();
      }
      base.Dispose( disposing );
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DebuggerForm));
      this.m_toolstrip = new System.Windows.Forms.ToolStrip();
      this.m_splitcontainer = new System.Windows.Forms.SplitContainer();
      this.m_text_editor = new ICSharpCode.TextEditor.TextEditorControl();
      this.m_variables = new ScriptEditor.Controls.DebugVariableList();
      System.Windows.Forms.ToolStripButton m_tsbContinue;
      System.Windows.Forms.ToolStripButton m_tsbStepInto;
      System.Windows.Forms.ToolStripButton m_tsbStepOver;
      System.Windows.Forms.ToolStripButton m_tsbStepOut;
      System.Windows.Forms.ToolStripButton m_tsbStop;
      m_toolstrip.SuspendLayout();
      this.m_splitcontainer.Panel1.SuspendLayout();
      this.m_splitcontainer.Panel2.SuspendLayout();
      this.m_splitcontainer.SuspendLayout();
      this.SuspendLayout();
      // 
      // m_tsbContinue
      // 
      m_tsbContinue = new System.Windows.Forms.ToolStripButton();
      m_tsbContinue.Image = ((System.Drawing.Image)(resources.GetObject("m_tsbContinue.Image")));
      m_tsbContinue.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      m_tsbContinue.ImageTransparentColor = System.Drawing.Color.Magenta;
      m_tsbContinue.Name = "m_tsbContinue";
      m_tsbContinue.Size = new System.Drawing.Size(80, 24);
      m_tsbContinue.Text = "Continue";
      m_tsbContinue.ToolTipText = "Continue [F5]";
      m_tsbContinue.Click += new System.EventHandler(m_tsbContinue_Click);
      // 
      // m_tsbStepInto
      // 
      m_tsbStepInto = new System.Windows.Forms.ToolStripButton();
      m_tsbStepInto.Image = ((System.Drawing.Image)(resources.GetObject("m_tsbStepInto.Image")));
      m_tsbStepInto.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      m_tsbStepInto.ImageTransparentColor = System.Drawing.Color.Magenta;
      m_tsbStepInto.Name = "m_tsbStepInto";
      m_tsbStepInto.Size = new System.Drawing.Size(78, 24);
      m_tsbStepInto.Text = "Step Into";
      m_tsbStepInto.ToolTipText = "Step Into [F11]";
      m_tsbStepInto.Click += new System.EventHandler(m_tsbStepInto_Click);
      // 
      // m_tsbStepOver
      // 
      m_tsbStepOver = new System.Windows.Forms.ToolStripButton();
      m_tsbStepOver.Image = ((System.Drawing.Image)(resources.GetObject("m_tsbStepOver.Image")));
      m_tsbStepOver.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      m_tsbStepOver.ImageTransparentColor = System.Drawing.Color.Magenta;
      m_tsbStepOver.Name = "m_tsbStepOver";
      m_tsbStepOver.Size = new System.Drawing.Size(82, 24);
      m_tsbStepOver.Text = "Step Over";
      m_tsbStepOver.ToolTipText = "Step Over [F10]";
      m_tsbStepOver.Click += new System.EventHandler(m_tsbStepOver_Click);
      // 
      // m_tsbStepOut
      // 
      m_tsbStepOut = new System.Windows.Forms.ToolStripButton();
      m_tsbStepOut.Image = ((System.Drawing.Image)(resources.GetObject("m_tsbStepOut.Image")));
      m_tsbStepOut.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      m_tsbStepOut.ImageTransparentColor = System.Drawing.Color.Magenta;
      m_tsbStepOut.Name = "m_tsbStepOut";
      m_tsbStepOut.Size = new System.Drawing.Size(77, 24);
      m_tsbStepOut.Text = "Step Out";
      m_tsbStepOut.Click += new System.EventHandler(m_tsbStepOut_Click);
      // 
      // m_tsbStop
      // 
      m_tsbStop = new System.Windows.Forms.ToolStripButton();
      m_tsbStop.Image = ((System.Drawing.Image)(resources.GetObject("m_tsbStop.Image")));
      m_tsbStop.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      m_tsbStop.ImageTransparentColor = System.Drawing.Color.Magenta;
      m_tsbStop.Name = "m_tsbStop";
      m_tsbStop.Size = new System.Drawing.Size(55, 24);
      m_tsbStop.Text = "Stop";
      m_tsbStop.Click += new System.EventHandler(m_tsbStop_Click);
      // 
      // m_toolstrip
      // 
      this.m_toolstrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            m_tsbContinue,
            m_tsbStepInto,
            m_tsbStepOver,
            m_tsbStepOut,
            m_tsbStop});
      this.m_toolstrip.Location = new System.Drawing.Point(0, 0);
      this.m_toolstrip.Name = "m_toolstrip";
      this.m_toolstrip.Size = new System.Drawing.Size(638, 27);
      this.m_toolstrip.TabIndex = 3;
      this.m_toolstrip.Text = "toolStrip1";
      // 
      // m_splitcontainer
      // 
      this.m_splitcontainer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.m_splitcontainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
      this.m_splitcontainer.Location = new System.Drawing.Point(0, 28);
      this.m_splitcontainer.Name = "m_splitcontainer";
      this.m_splitcontainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
      // 
      // m_splitcontainer.Panel1
      // 
      this.m_splitcontainer.Panel1.Controls.Add(this.m_text_editor);
      // 
      // m_splitcontainer.Panel2
      // 
      this.m_splitcontainer.Panel2.Controls.Add(this.m_variables);
      this.m_splitcontainer.Size = new System.Drawing.Size(638, 594);
      this.m_splitcontainer.SplitterDistance = 332;
      this.m_splitcontainer.TabIndex = 4;
      // 
      // m_text_editor
      // 
      this.m_text_editor.Dock = System.Windows.Forms.DockStyle.Fill;
      this.m_text_editor.IsReadOnly = false;
      this.m_text_editor.LineViewerStyle = ICSharpCode.TextEditor.Document.LineViewerStyle.FullRow;
      this.m_text_editor.Location = new System.Drawing.Point(0, 0);
      this.m_text_editor.Name = "m_text_editor";
      this.m_text_editor.Size = new System.Drawing.Size(638, 332);
      this.m_text_editor.TabIndex = 0;
      this.m_text_editor.Text = "m_text_editor";
      // 
      // m_variables
      // 
      this.m_variables.Dock = System.Windows.Forms.DockStyle.Fill;
      this.m_variables.Location = new System.Drawing.Point(0, 0);
      this.m_variables.Name = "m_variables";
      this.m_variables.Size = new System.Drawing.Size(638, 258);
      this.m_variables.TabIndex = 0;
      // 
      // DebuggerForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(638, 624);
      this.Controls.Add(this.m_toolstrip);
      this.Controls.Add(this.m_splitcontainer);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.KeyPreview = true;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.MinimumSize = new System.Drawing.Size(360, 140);
      this.Name = "DebuggerForm";
      this.ShowInTaskbar = false;
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
      this.Text = "Script Debug";
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DebuggerForm_FormClosing);
      this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.DebuggerForm_KeyDown);
      m_toolstrip.ResumeLayout(false);
      m_toolstrip.PerformLayout();
      this.m_splitcontainer.Panel1.ResumeLayout(false);
      this.m_splitcontainer.Panel2.ResumeLayout(false);
      this.m_splitcontainer.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    public DebuggerForm()
    {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();
    }

    #endregion
  }
}
