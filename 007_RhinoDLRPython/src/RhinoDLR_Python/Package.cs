using System;
using System.Collections.Generic;

namespace RhinoDLR_Python
{
  /// <summary>One entry of a package's tree: a module, function, property, enum or event.</summary>
  class ModuleItem
  {
    public string Name { get; set; }
    /// <summary>The dotted name Python resolves.</summary>
    public string Path { get; set; }
    public ModuleItemType Type { get; set; }
    public ModuleItem Parent { get; set; }
    public Package Package { get; set; }
    public string Doc { get; set; }
    public List<ModuleItem> Children { get; } = new List<ModuleItem>();

    public void Add(ModuleItem child)
    {
      Children.Add(child);
    }

    /// <summary>The import that makes Path resolvable: the item's top item (a module or .NET namespace).</summary>
    public string BuildImportStatement()
    {
      ModuleItem top = this;
      while (top.Parent != null)
        top = top.Parent;
      return "import " + top.Path;
    }
  }

  /// <summary>A library the browser lists: it builds its item tree and gives each item's documentation.</summary>
  abstract class Package
  {
    static readonly List<Package> m_packages = new List<Package>();
    readonly object m_lock = new object();
    protected readonly Dictionary<string, ModuleItem> m_items = new Dictionary<string, ModuleItem>();
    EventHandler<ModuleItemAddedEventArgs> m_item_added;
    int m_count;

    protected Package(string name)
    {
      Name = name;
      lock (m_packages)
        m_packages.Add(this);
    }

    public string Name { get; private set; }
    public ModuleItem Root { get; protected set; }
    /// <summary>The items added so far.</summary>
    public int Count { get { return m_count; } }
    public ModuleState State { get; protected set; }
    public bool IsBuilding { get { return State == ModuleState.Building; } }
    public bool IsBuilt { get { return State == ModuleState.Built; } }

    /// <summary>The package of that name created last (a reopened browser makes new ones).</summary>
    public static Package FindPackageByName(string name)
    {
      lock (m_packages)
        return m_packages.FindLast(p => p.Name == name);
    }

    public void SetItemAddedCallback(EventHandler<ModuleItemAddedEventArgs> callback)
    {
      m_item_added = callback;
    }

    /// <summary>Adds the child under the parent and reports it, on the building thread.</summary>
    protected void AddItem(ModuleItem parent, ModuleItem child)
    {
      lock (m_lock)
      {
        parent.Add(child);
        m_count++;
      }
      m_item_added?.Invoke(this, new ModuleItemAddedEventArgs(this, child));
    }

    public abstract string Doc(string path);
    public abstract void Build();
  }
}
