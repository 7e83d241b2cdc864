using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace RhinoDLR_Python.Controls
{
  /// <summary>
  /// Summary description for LibraryBrowserCtrl.
  /// </summary>
  sealed class LibraryBrowserCtrl : UserControl
  {
    /// <summary>
    /// Type of module item, these correspond to indices in the image list
    /// </summary>
    enum IconType : int
    {
      Python = 0,
      DotNet,
      Package,
      Module,
      Function,
      Enum,
      Unknown,
      Info,
      Property,
      Event
    }
    private System.ComponentModel.IContainer components;
    /// <summary>
    /// Required designer variable.
    /// </summary>
    FlickerFreeTreeView m_TreeView;
    /// <summary>
    /// UI images used for modules and symbols
    /// </summary>
    public ImageList m_images_icons;

    public LibraryBrowserCtrl()
    {
			// This call is required by the Windows.Forms Designer.
      InitializeComponent();
      DoubleBuffered = true;
      Load += OnLoad;
      // Overrides the designer's default of 0, so nodes show no image unless they set their own
      // index.
      m_TreeView.ImageIndex = -1;
      m_TreeView.SelectedImageIndex = -1;
    }

    void OnLoad(object sender, EventArgs e)
    {
      // Skips building packages and loading the RhinoCommon assembly while hosted in the forms
      // designer.
      if (DesignMode)
      {
        return;
      }

      BuiltInPythonModule py = new BuiltInPythonModule();
      RhinoScriptPackage rs = new RhinoScriptPackage("rhinoscriptsyntax", "rhinoscriptsyntax");
      RhinoScriptPackage sc = new RhinoScriptPackage("scriptcontext", "scriptcontext");

      var frameworkAssembly = typeof(Rhino.RhinoApp).Assembly;
      var core = new DotNetModule("Rhino", "RhinoCommon", frameworkAssembly);

      AddModuleToTreeView(py);
      AddModuleToTreeView(rs);
      AddModuleToTreeView(sc);
      AddModuleToTreeView(core);
    }

    void AddModuleToTreeView(Package module)
    {
      TreeNode node = new TreeNode();
      node.Text = module.Name;
      node.Name = module.Name;
      node.Tag = module;
      var iconIndex = (int)IconType.Python;
      if (module is DotNetModule)
      {
        iconIndex = (int)IconType.DotNet;
      }
      node.ImageIndex = iconIndex;
      node.SelectedImageIndex = iconIndex;
      m_TreeView.Nodes.Add(node);
      // add a dummy 'loading' subnode
      TreeNode loadingNode = new TreeNode("Loading...");
      loadingNode.ImageIndex = (int)IconType.Info;
      loadingNode.SelectedImageIndex = (int)IconType.Info;
      // italic font
      loadingNode.NodeFont = new Font(m_TreeView.Font, FontStyle.Italic);
      node.Nodes.Add(loadingNode);
    }
    // Called possibly on another thread whenever a new symbol is added to the Package
    // This should update the 'Loading package...' text as an item is added to a package
    void OnModuleItemAdded(object sender, ModuleItemAddedEventArgs e)
    {
      // rate limit (don't update UI too often)
      int count = e.Package.Count;
      // Updates only every 10th item while the package has fewer than 100 items, then every 40th.
      // For example, counts 50 and 120 update, but 55 and 130 do not. The check runs before the
      // thread switch, so skipped items never pay for an Invoke.
      int rateLimit = count < 100 ? 10 : 40;
      if ((count % rateLimit) != 0)
      {
        return;
      }
      if (m_TreeView.InvokeRequired)
      {
        EventHandler<ModuleItemAddedEventArgs> inv = OnModuleItemAdded;
        // Invoke is synchronous, so the building worker waits here until the UI thread has handled
        // the update.
        m_TreeView.Invoke(inv, sender, e);
        return;
      }
      ModuleItem item = e.Item;
      TreeNode[] nodes = m_TreeView.Nodes.Find(e.Package.Name, false);
      if (nodes == null || nodes.Length <= 0)
      {
        return;
      }
      TreeNode node = null;
      for (int i = 0; i < nodes.Length; i++)
      {
        // Nodes are matched by reference on Tag, not just by name, so the label goes to the node
        // that owns this exact package.
        if (nodes[i].Tag == e.Package)
        {
          node = nodes[i];
          break;
        }
      }
      if (node== null || !node.IsExpanded)
      {
        return;
      }
      m_TreeView.BeginUpdate();
      // Nodes[0] is the "Loading..." placeholder from AddModuleToTreeView. It stays first until
      // RunWorkerCompleted clears the children.
      node.Nodes[0].Text = string.Format("Loading {0}", item.Name);
      m_TreeView.EndUpdate();
    }

    /// <summary>
    /// If a function in the Rhino Library Browser is selected, return the name of that function.
    /// </summary>
    public string SelectedRhinoScriptNode()
    {
      if (!m_TreeView.Focused)
      {
        return null;
      }
      var selected_node = m_TreeView.SelectedNode;
      if (selected_node == null)
      {
        return null;
      }
      // FullPath starts with the top-level node's text, so this accepts rhinoscriptsyntax and
      // every node below it. The name returned is the node's own text.
      var node_name = selected_node.FullPath;
      if (!node_name.StartsWith("rhinoscript"))
      {
        return null;
      }
      return selected_node.Text;
    }

    /// <summary>
    /// Nulls sort first, then items sort by the numeric value of their type, then by ordinal name,
    /// which is case-sensitive, so "Z" comes before "a".
    /// </summary>
    static int CompareModuleItems(ModuleItem a, ModuleItem b)
    {
      if(a == null || b == null)
      {
        if (a != null)
        {
          return 1;
        }
        if (b != null)
        {
          return -1;
        }
        return 0;
      }
      var t1 = (int)(a.Type);
      var t2 = (int)(b.Type);
      if (t1 > t2)
      {
        return 1;
      }
      if (t1 < t2)
      {
        return -1;
      }
      return string.CompareOrdinal(a.Name, b.Name);
    }

    void BuildTreeView(TreeNode node, ModuleItem item)
    {
      if (item == null || item.Children.Count == 0)
      {
        return;
      }
      // Sorts the item's own child list in place, then builds the whole subtree recursively, not
      // lazily.
      item.Children.Sort(CompareModuleItems);
      foreach (ModuleItem x in item.Children)
      {
        TreeNode n = new TreeNode();
        n.Text = x.Name;
        n.Tag = x;
        int iconIndex;
        switch (x.Type)
        {
          default:
            iconIndex = (int)IconType.Unknown;
            break;
          case ModuleItemType.Package:
            iconIndex = (int) IconType.Package;
            break;
          case ModuleItemType.Module:
            iconIndex = (int) IconType.Module;
            break;
          case ModuleItemType.Function:
            iconIndex = (int)IconType.Function;
            break;
          case ModuleItemType.Enum:
            iconIndex = (int)IconType.Enum;
            break;
          case ModuleItemType.Property:
            iconIndex = (int)IconType.Property;
            break;
          case ModuleItemType.Event:
            iconIndex = (int)IconType.Event;
            break;
        }
        n.ImageIndex = iconIndex;
        n.SelectedImageIndex = iconIndex;
        node.Nodes.Add(n);
        BuildTreeView(n, x);
      }

    }

    /// <summary>
    /// Occurs on the main thread when the task completes
    /// </summary>
    void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
      Package p = e.Result as Package;
      if (p == null)
      {
        return;
      }
      if (m_TreeView.InvokeRequired)
      {
        EventHandler<RunWorkerCompletedEventArgs> inv = RunWorkerCompleted;
        m_TreeView.Invoke(inv, this, e);
        return;
      }
      TreeNode[] nodes = m_TreeView.Nodes.Find(p.Name, false);
      if (p == null || nodes == null || nodes.Length <= 0)
      {
        return;
      }
      TreeNode node = null;
      for (int i = 0; i < nodes.Length; i++)
      {
        if (nodes[i].Tag == p)
        {
          node = nodes[i];
          break;
        }
      }
      if (node == null)
      {
        return;
      }
      // The expanded state is captured before the placeholder is cleared, so it can be restored
      // once the real children are in place.
      bool expand = node.IsExpanded;
      m_TreeView.BeginUpdate();
      node.Nodes.Clear();
      // Build the tree
      BuildTreeView(node, p.Root);
      if (expand)
      {
        node.Expand();
      }
      m_TreeView.EndUpdate();
    }

    void m_TreeView_KeyDown(object sender, KeyEventArgs e)
    {
      // Return toggles expansion, but only for nodes that have children.
      if (e.KeyCode == Keys.Return && m_TreeView.SelectedNode != null && m_TreeView.SelectedNode.Nodes.Count > 0)
      {
        if (!m_TreeView.SelectedNode.IsExpanded)
        {
          m_TreeView.SelectedNode.Expand();
          return;
        }
        m_TreeView.SelectedNode.Collapse();
      }
    }

    /// <summary>
    /// event handler - handles both selection and mouse click
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e">holds the selected tree node</param>
    void m_TreeView_AfterSelect(object sender, TreeViewEventArgs e)
    {
      // if nobody listens for events in HelpString, just return silently
      if (null == PostHelpString)
      {
        // With no subscriber, the documentation lookup is skipped entirely.
        return;
      }
      ModuleItem item = e.Node.Tag as ModuleItem;
      if (null == item)
      {
        return; // not a language item
      }
      Package p = item.Package;
      if (null == p)
      {
        return;
      }
      string doc = p.Doc(item.Path);
      PostHelpString(doc);
    }

    /// <summary>
    /// Event used to inform interested parties of updates to the help string of the currently
    /// selected language element. Its primary use is in the dynamic help functionality
    /// </summary>
    public event Action<string> PostHelpString;

    /// <summary>
    /// Occurs when a BeforeExpand event occurs
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void m_TreeView_BeforeExpand(object sender, TreeViewCancelEventArgs e)
    {
      // the name is equal to the package name
      TreeNode node = e.Node;
      // Top-level nodes carry the package name as Text. For any other node, no package is expected
      // to be found.
      string name = node.Text;
      var p = Package.FindPackageByName(name);
      // this means the item is a leaf node (not a package)
      if (null == p)
      {
        return;
      }
      // check already built roots
      if (!p.IsBuilt && !p.IsBuilding)
      {
        p.SetItemAddedCallback(OnModuleItemAdded);
        BackgroundWorker bg = new BackgroundWorker();
        bg.DoWork += DoWork;
        bg.RunWorkerCompleted += RunWorkerCompleted;
        bg.RunWorkerAsync(p);
      }
    }
    void DoWork(object sender, DoWorkEventArgs e)
    {
      Package p = e.Argument as Package;
      if (p == null)
      {
        return;
      }
      p.Build();
      e.Result = p;
    }
    /// <summary>
    /// Occurs when the tree view is double-clicked.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void TreeViewDoubleClick(object sender, MouseEventArgs e)
    {
      // Opens the help file only when a rhinoscript node is selected and the tree has focus.
      if (String.IsNullOrEmpty(SelectedRhinoScriptNode()))
      {
        return;
      }
      var scriptForm = ParentForm as ScriptForm;
      if (scriptForm != null)
      {
        scriptForm.ShowHelpChm();
      }
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (null != components)
        {
          components.Dispose();
        }
      }    
      base.Dispose(disposing);
    }

		#region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    void InitializeComponent()
    {
      components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LibraryBrowserCtrl));
      this.m_images_icons = new System.Windows.Forms.ImageList(this.components);
      this.m_TreeView = new RhinoDLR_Python.Controls.FlickerFreeTreeView();
      this.SuspendLayout();
      // 
      // m_images_icons
      // 
      for (int i = 0; i < 10; i++) this.m_images_icons.Images.Add((System.Drawing.Image)resources.GetObject("m_images_icons.Image" + i));
      this.m_images_icons.TransparentColor = System.Drawing.Color.Transparent;
      this.m_images_icons.Images.SetKeyName(0, "python_package.ico");
      this.m_images_icons.Images.SetKeyName(1, "assembly_icon.png");
      this.m_images_icons.Images.SetKeyName(2, "package_icon.gif");
      this.m_images_icons.Images.SetKeyName(3, "module_icon.gif");
      this.m_images_icons.Images.SetKeyName(4, "function_icon.gif");
      this.m_images_icons.Images.SetKeyName(5, "enum_icon.gif");
      this.m_images_icons.Images.SetKeyName(6, "unknown_icon.gif");
      this.m_images_icons.Images.SetKeyName(7, "info_icon.png");
      this.m_images_icons.Images.SetKeyName(8, "property.png");
      this.m_images_icons.Images.SetKeyName(9, "event.png");
      // 
      // m_TreeView
      // 
      this.m_TreeView.Dock = System.Windows.Forms.DockStyle.Fill;
      this.m_TreeView.ImageIndex = 0;
      this.m_TreeView.ImageList = this.m_images_icons;
      this.m_TreeView.Location = new System.Drawing.Point(0, 0);
      this.m_TreeView.Margin = new System.Windows.Forms.Padding(1);
      this.m_TreeView.Name = "m_TreeView";
      this.m_TreeView.SelectedImageIndex = 0;
      this.m_TreeView.Size = new System.Drawing.Size(195, 376);
      this.m_TreeView.TabIndex = 1;
      this.m_TreeView.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.TreeViewDoubleClick);
      this.m_TreeView.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.m_TreeView_BeforeExpand);
      this.m_TreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.m_TreeView_AfterSelect);
      this.m_TreeView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.m_TreeView_KeyDown);
      // 
      // LibraryBrowserCtrl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.m_TreeView);
      this.Name = "LibraryBrowserCtrl";
      this.Size = new System.Drawing.Size(195, 376);
      this.ResumeLayout(false);

    }
		#endregion
  }
}
