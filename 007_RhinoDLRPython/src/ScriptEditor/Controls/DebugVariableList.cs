/*
 * Shows the local variables of an IronPython traceback frame as a three-column tree (name, value,
 * type) that is built lazily. SetTracebackFrame adds one ValueNode per local, and a node whose
 * value has properties, is enumerable, or has a Python instance dictionary gets a
 * ValueNodePlaceHolder child so the tree shows an expand glyph. BeforeNodeExpand swaps that
 * placeholder for real children built by CreateNodeHelper with insert_placeholder false, and those
 * children carry their own placeholders, so the tree grows one level per expansion. Rows are
 * owner-drawn into column rectangles that ColumnLayoutChangedEvent copies from the header bar.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Scripting;
using IronPython.Runtime;
using IronPython.Runtime.Exceptions;
using IronPython.Runtime.Types;
using ScriptEditor.GUI;

namespace ScriptEditor.Controls {
  class DebugVariableList : UserControl {

    /*#########################################################################*/
    #region VALUE NODE 

    /// <summary>
    /// Simple management of data assigned to TreeNodes
    /// </summary>
    class ValueNode : TreeNode {

      /// <summary>
      /// The object this row displays; ValueString and ValueTypeString format it again on every
      /// repaint.
      /// </summary>
      readonly object m_value;

      /// <summary>
      /// Entry point for a top-level variable: a value whose type is marked
      /// DebuggerBrowsableState.Never is dropped, otherwise its node is built with a placeholder
      /// child and appended to nodes.
      /// </summary>
      public static void Create(string variableName, object value, TreeNodeCollection nodes) {
        DebuggerBrowsableAttribute attrib = GetDebuggerBrowsableAttribute(value);
        if (attrib != null && attrib.State == DebuggerBrowsableState.Never) {
          return;
        }

        ValueNode valueNode = CreateNodeHelper(variableName, value, true);
        if (valueNode != null) {
          nodes.Add(valueNode);
        }
      }

      /// <summary>
      /// Builds a node for value and either adds one placeholder child (insert_placeholder true,
      /// deferring the work until expansion) or fills in one level of children. Dictionaries yield
      /// one child per key, other non-iterator enumerables one child per element, and remaining
      /// objects one child per readable property. The IPythonObject branch is reached only when the
      /// type has no instance properties and is not enumerable.
      /// </summary>
      public static ValueNode CreateNodeHelper(string name, object value, bool insert_placeholder) {
        // string values do not need any handling
        if (null == value || value is string) {
          return new ValueNode(name, value);
        }

        // alter displayed name
        DebuggerDisplayAttribute ddAttrib = GetDebuggerDisplayAttribute(value);
        // A non-empty DebuggerDisplayAttribute.Name replaces the label shown in the tree.
        if (null != ddAttrib) {
          if (!string.IsNullOrEmpty(ddAttrib.Name)) {
            name = ddAttrib.Name;
          }
        }

        ValueNode topNode = new ValueNode(name, value);
        // NonPublic is included, so private instance properties also make a value expandable and
        // are listed as children.
        PropertyInfo[] propInfoArray = value.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if ((null != propInfoArray && propInfoArray.Length > 0) || value is System.Collections.IEnumerable) {
          if (insert_placeholder) {
            // The placeholder carries the same value; BeforeNodeExpand reads it back from Tag and
            // calls this method again with insert_placeholder false.
            topNode.Nodes.Add(new ValueNodePlaceHolder(name, value));
          }
          else {

            // An iterator, such as a generator, would be used up by listing it: its properties are
            // shown instead.
            System.Collections.IEnumerable enumerable = value is System.Collections.IEnumerator ? null : value as System.Collections.IEnumerable;
            // Dictionaries are tested first because an IDictionary is also IEnumerable; listed as
            // a plain sequence its entries would be labelled by position instead of by key.
            System.Collections.IDictionary dictionary = value as System.Collections.IDictionary;
            if (null != dictionary) {
              foreach (object key in dictionary.Keys) {
                // Keys are labelled by ToString, so two keys with the same text give two children
                // with the same label.
                string sKey = key.ToString();
                ValueNode childNode = CreateNodeHelper(sKey, dictionary[key], true);
                if (null != childNode) {
                  topNode.Nodes.Add(childNode);
                }
              }
            }
            else if (null != enumerable) {
              // Elements are labelled by position: a collection holding 5 and "a" gives children
              // "0" and "1".
              int index = 0;
              foreach (object element in enumerable) {
                string sKey = index.ToString();
                index++;
                ValueNode childNode = CreateNodeHelper(sKey, element, true);
                if (null != childNode) {
                  topNode.Nodes.Add(childNode);
                }
              }
            }
            else {

              // Reached for iterators and for objects that are neither dictionaries nor
              // enumerable.
              for (int propIndex = 0; propIndex < propInfoArray.Length; propIndex++) {
                if (propInfoArray[propIndex].CanRead) {
                  try {
                    bool rootHidden = false;

                    // if prop is hidden in debugger then we can skip ahead
                    object[] attribArray = propInfoArray[propIndex].GetCustomAttributes(typeof(DebuggerBrowsableAttribute), false);
                    // DebuggerBrowsable on a property: Never skips it, RootHidden lists the
                    // property's elements in its place instead of the property itself.
                    if (null != attribArray && attribArray.Length > 0) {
                      DebuggerBrowsableAttribute attrib = attribArray[0] as DebuggerBrowsableAttribute;
                      if (null != attrib) {
                        if (attrib.State == DebuggerBrowsableState.Never) {
                          continue;
                        }
                        rootHidden = (attrib.State == DebuggerBrowsableState.RootHidden);
                      }
                    }

                    // The getter runs here; if it throws, the catch below reports the error
                    // through the host and only this property is left out.
                    object objProperty = propInfoArray[propIndex].GetValue(value, null);
                    System.Collections.IEnumerable enumProperty = objProperty as System.Collections.IEnumerable;
                    // Each element becomes a direct child of topNode, labelled by its ToString or
                    // its type's DebuggerDisplay Name, and gets no placeholder, so it cannot be
                    // expanded further.
                    if (rootHidden && null != enumProperty) {
                      foreach (object element in enumProperty) {
                        Type propType = element.GetType();
                        string sValueString = element.ToString();
                        object[] attribArray2 = propType.GetCustomAttributes(typeof(DebuggerDisplayAttribute), false);
                        if (null != attribArray2 && attribArray2.Length > 0) {
                          DebuggerDisplayAttribute attrib = attribArray2[0] as DebuggerDisplayAttribute;
                          if (!string.IsNullOrEmpty(attrib.Name))
                            sValueString = attrib.Name;
                        }

                        ValueNode vn = new ValueNode(sValueString, element);
                        topNode.Nodes.Add(vn);
                      }

                      continue;
                    }


                    ValueNode valueNode = new ValueNode(propInfoArray[propIndex].Name, objProperty);

                    // A property value gets a placeholder only if its type has at least one
                    // readable instance property; a null value or one with none is a leaf. Unlike
                    // the dictionary and sequence branches, being enumerable alone does not make
                    // it expandable here.
                    PropertyInfo[] propArray = null != objProperty ? objProperty.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) : null;
                    if (null != propArray) {
                      for (int ap = 0; ap < propArray.Length; ap++) {
                        if (propArray[ap].CanRead) {
                          // add placeholder
                          valueNode.Nodes.Add(new ValueNodePlaceHolder(propInfoArray[propIndex].Name, objProperty));
                          break;
                        }
                      }
                    }
                    topNode.Nodes.Add(valueNode);
                  }
                  catch (Exception ex) {
                    Rhino.Runtime.HostUtils.ExceptionReport(ex);
                  }
                }
              }
            }
          }
        }
        else if (value is IPythonObject) {
          IPythonObject pyobj = value as IPythonObject;
          // A Python instance is expandable only through its instance dictionary, one child per
          // attribute, each labelled by the key's ToString.
          if (null != pyobj && null != pyobj.Dict) {
            if (insert_placeholder) {
              topNode.Nodes.Add(new ValueNodePlaceHolder(name, value));
            }
            else {
              foreach (KeyValuePair<object, object> kv in pyobj.Dict) {
                string sKey = kv.Key.ToString();
                ValueNode childNode = CreateNodeHelper(sKey, kv.Value, true);
                if (null != childNode) {
                  topNode.Nodes.Add(childNode);
                }
              }
            }
          }
        }

        // Every path returns a node; a value that got no children shows as a leaf.
        return topNode;
      }

      ///<summary>Constructor.</summary>
      public ValueNode(string name, object value)
        : base(name) {
        m_value = value;

      }

      /// <summary>
      /// Text for the Value column, tried in order: the type's DebuggerDisplay string with each
      /// {member} filled in, then a Python type name or builtin function name, then ToString, and
      /// finally "None" when the value is null or every step gave an empty string.
      /// </summary>
      public string ValueString {
        get {
          string sRetVal = "";
          if (null != m_value) {
            DebuggerDisplayAttribute attrib = GetDebuggerDisplayAttribute(m_value);
            if (null != attrib && null != attrib.Value && !string.IsNullOrEmpty(attrib.Value)) {
              // debugger display attribute

              sRetVal = attrib.Value;
              try {
                IPythonObject pyobj = m_value as IPythonObject;
                // A display string naming GetTypeDebuggerDisplay is resolved by calling that
                // non-public method on the object's PythonType instead of substituting members; if
                // the method is not found the attribute text is kept.
                if (null != pyobj && sRetVal.Contains("GetTypeDebuggerDisplay")) {
                  // special debugger attribute handled in python
                  PythonType pytype = pyobj.PythonType;
                  MethodInfo gtdMethod = pytype.GetType().GetMethod("GetTypeDebuggerDisplay", BindingFlags.Instance | BindingFlags.NonPublic);
                  if (gtdMethod != null) {
                    sRetVal = gtdMethod.Invoke(pytype, null).ToString();
                  }
                }
                else {
                  // Expands each {member} in turn. Example: "Count = {Count}" on an object whose
                  // Count is 3 finds '{' at 8 and '}' at 14, reads the 5-character name "Count" as
                  // a property, and replaces "{Count}" to give "Count = 3".
                  int pos = 0;
                  while (pos >= 0) {
                    pos = sRetVal.IndexOf('{', pos);
                    if (pos < 0) { break; }

                    int endpos = sRetVal.IndexOf('}', pos + 1);
                    if (endpos > pos) {
                      int sublength = endpos - pos - 1;
                      string sprop = sRetVal.Substring(pos + 1, sublength).Trim();
                      if (!string.IsNullOrEmpty(sprop)) {
                        object propertyValue = null;

                        // A name ending in "()" is invoked as a parameterless instance method;
                        // otherwise a property is tried, then a field.
                        if (sprop.EndsWith("()")) {
                          // it's a method
                          string sMethodName = sprop.Substring(0, sprop.Length - 2);
                          MethodInfo methodInfo = m_value.GetType().GetMethod(sMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                          if (null != methodInfo) {
                            propertyValue = methodInfo.Invoke(m_value, null);
                          }

                        }
                        else {
                          // it's a property
                          PropertyInfo propInfo = m_value.GetType().GetProperty(sprop, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                          if (null != propInfo) {
                            propertyValue = propInfo.GetValue(m_value, null);
                          }
                          else {
                            FieldInfo fieldInfo = m_value.GetType().GetField(sprop, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                            if (null != fieldInfo) {
                              propertyValue = fieldInfo.GetValue(m_value);
                            }
                          }
                        }


                        // An unresolved member or one whose value is null keeps its braces in the
                        // text; Replace swaps every copy of the same {member}, not only the one at
                        // pos.
                        if (null != propertyValue) {
                          string sOriginal = sRetVal.Substring(pos, endpos - pos + 1);
                          sRetVal = sRetVal.Replace(sOriginal, propertyValue.ToString());
                        }
                      }

                      // The next search starts one character past this '{'.
                      pos++;
                    }
                    else {
                      // A '{' with no '}' after it is shown as it is.
                      break;
                    }
                  }
                }
              }
              catch (Exception) {
                // Any reflection failure, including an exception thrown by an invoked member,
                // empties the text so the fallback below applies.
                sRetVal = "";
              }
            }

            // Python instances show their Python type name rather than ToString.
            if (string.IsNullOrEmpty(sRetVal)) {
              IPythonObject pyobj = m_value as IPythonObject;
              BuiltinFunction bf = m_value as BuiltinFunction;
              if (null != pyobj) {
                sRetVal = PythonType.Get__name__(pyobj.PythonType);
              }
              else if (null != bf) {
                sRetVal = bf.__name__;
              }
              else {
                sRetVal = m_value.ToString();
              }
            }
          }

          if (string.IsNullOrEmpty(sRetVal)) {
            sRetVal = "None";
          }

          return sRetVal;
        }
      }

      /// <summary>
      /// Text for the Type column: a PythonTypeAttribute name on the value's .NET type wins, then a
      /// Python instance's type name, then short names for int, bool, long, double ("float") and
      /// string, otherwise the full .NET type name; null gives "None".
      /// </summary>
      public string ValueTypeString {
        get {
          string sRetVal = "None";
          if (null != m_value) {
            object[] attribArray = m_value.GetType().GetCustomAttributes(typeof(PythonTypeAttribute), false);
            if (null != attribArray && attribArray.Length > 0) {
              PythonTypeAttribute attrib = attribArray[0] as PythonTypeAttribute;
              if (null != attrib) {
                return attrib.Name;
              }
            }

            IPythonObject pyobj = m_value as IPythonObject;

            if (null != pyobj) {
              sRetVal = PythonType.Get__name__(pyobj.PythonType);
            }
            else if (m_value is int) {
              sRetVal = "int";
            }
            else if (m_value is bool) {
              sRetVal = "bool";
            }
            else if (m_value is long) {
              sRetVal = "long";
            }
            else if (m_value is double) {
              sRetVal = "float";
            }
            else if (m_value is string) {
              sRetVal = "string";
            }
            else {
              sRetVal = m_value.GetType().ToString();
            }
          }

          return sRetVal;
        }
      }
    }


    /// <summary>
    /// A child that exists only to give its parent an expand glyph; Tag holds the value to expand.
    /// Not being a ValueNode, it is skipped by VariableListDrawNodeEvent.
    /// </summary>
    class ValueNodePlaceHolder : TreeNode {
      public ValueNodePlaceHolder(string name, object value)
        : base(name) {
        Tag = value;
      }
    }
    #endregion

    /*#########################################################################*/

    Rectangle m_rect_column_name, m_rect_column_data, m_rect_column_type;
    /// <summary>
    /// Created on first use by TextBrush with ForeColor at that moment, so a later ForeColor change
    /// does not reach it; disposed in Dispose together with m_dark_pen.
    /// </summary>
    SolidBrush m_text_brush;
    Pen m_dark_pen;
    System.ComponentModel.IContainer components;
    ImageList iconDataType;
    ContextMenuStrip mnuTree;
    ToolStripMenuItem mnuCollapseAll;
    ToolStripMenuItem mnuExpandAll;
    ToolStripMenuItem mnuExpandTopLevel;
    Panel Panel1;
    ColumnBar m_columnHeaderBar;
    TreeView m_treeview_variables;

    public DebugVariableList() {
      InitializeComponent();
    }

    /// <summary>
    /// Populate reference tree.
    /// </summary>
    public void SetTracebackFrame(TraceBackFrame frame) {
      // Clearing comes first, so a null frame or one whose f_locals is not a PythonDictionary
      // leaves an empty tree.
      m_treeview_variables.Nodes.Clear();
      if (null == frame) { return; }

      PythonDictionary pydict = frame.f_locals as PythonDictionary;
      if (null == pydict) { return; }

      // keys() and values() are copied into separate lists and paired by index, which relies on
      // both enumerating the dictionary in the same order.
      var keys = new List<object>(pydict.keys());
      var vals = new List<object>(pydict.values());
      for (int index = 0; index < keys.Count; index++) {
        string sKey = keys[index].ToString();

        // The "__all" prefix also matches "__all__".
        if (sKey.StartsWith("$") || sKey.StartsWith("__all")) {
          // skip this, it is an internal variable
        }
        else {
          ValueNode.Create(sKey, vals[index], m_treeview_variables.Nodes);
        }
      }
    }

    SolidBrush TextBrush {
      get {
        return m_text_brush ?? (m_text_brush = new SolidBrush(ForeColor));
      }
    }

    Pen DarkPen {
      get {
        return m_dark_pen ?? (m_dark_pen = new Pen(SystemColors.ControlDark));
      }
    }

    #region EVENTS

    void VariableListDrawNodeEvent(object sender, DrawTreeNodeEventArgs e) {
      ValueNode valueNode;
      Font drawFont;
      StringFormat format;
      RectangleF rectF;
      string sText;
      Pen pen;
      // Rows lying wholly above or below the visible area are not drawn.
      if ((e.Bounds.Bottom < 0) || (e.Bounds.Top > m_treeview_variables.Height)) { return; }

      // Only ValueNode rows are drawn here; any other node gets nothing from this handler.
      valueNode = e.Node as ValueNode;
      if (null == valueNode) { return; }

      drawFont = m_treeview_variables.Font;
      format = new StringFormat();
      format.Alignment = StringAlignment.Near;
      format.LineAlignment = StringAlignment.Center;
      format.Trimming = StringTrimming.EllipsisCharacter;
      format.FormatFlags = (StringFormatFlags)StringFormatFlags.NoWrap;

      // name is drawn with standard styles
      rectF = new RectangleF(e.Bounds.Left + 3, e.Bounds.Top, m_rect_column_name.Right - e.Bounds.Left - 3, e.Bounds.Height);
      e.Graphics.DrawString(valueNode.Text, drawFont, TextBrush, rectF, format);

      // data+type are drawn with simpler styles
      rectF = new RectangleF(m_rect_column_data.Left + 3, e.Bounds.Top, m_rect_column_data.Width - 3, e.Bounds.Height);
      // ValueString and ValueTypeString use reflection and may invoke members of the value, on
      // every repaint of the row.
      sText = valueNode.ValueString;
      e.Graphics.DrawString(sText, drawFont, TextBrush, rectF, format);

      rectF = new RectangleF(m_rect_column_type.Left + 3, e.Bounds.Top, m_rect_column_type.Width - 3, e.Bounds.Height);
      sText = valueNode.ValueTypeString;
      e.Graphics.DrawString(sText, drawFont, TextBrush, rectF, format);

      // hline, vlines to divide columns
      pen = DarkPen;
      // A line along the bottom of the row, then vertical lines at the left edges of the value and
      // type columns.
      e.Graphics.DrawLine(pen, 0, e.Bounds.Bottom - 1, m_treeview_variables.Width, e.Bounds.Bottom - 1);
      e.Graphics.DrawLine(pen, m_rect_column_data.Left, e.Bounds.Top, m_rect_column_data.Left, e.Bounds.Bottom);
      e.Graphics.DrawLine(pen, m_rect_column_type.Left, e.Bounds.Top, m_rect_column_type.Left, e.Bounds.Bottom);
      format.Dispose();
    }

    void CollapseAllMenuClickEvent(object sender, EventArgs e) {
      m_treeview_variables.CollapseAll();
    }

    void ExpandAllMenuClickEvent(object sender, EventArgs e) {
      // Expanding a node raises BeforeExpand, which builds its children, so this builds each level
      // reachable through placeholders.
      m_treeview_variables.ExpandAll();
    }

    void ExpandTopLevelMenuClickEvent(object sender, EventArgs e) {
      // Redrawing is suspended while all nodes collapse and each root is expanded, which builds
      // the roots' children on demand.
      m_treeview_variables.BeginUpdate();
      m_treeview_variables.CollapseAll();
      foreach (TreeNode node in m_treeview_variables.Nodes) {
        node.Expand();
      }
      m_treeview_variables.EndUpdate();
    }

    void ColumnLayoutChangedEvent(object sender, EventArgs e)
    {
      // The draw handler reads these cached rectangles; until the first ColumnLayoutChanged they
      // are all zero-sized.
      m_rect_column_name = m_columnHeaderBar.ColumnBlock(0);
      m_rect_column_data = m_columnHeaderBar.ColumnBlock(1);
      m_rect_column_type = m_columnHeaderBar.ColumnBlock(2);

      // Repaints every row against the new column positions.
      m_treeview_variables.Refresh();
    }

    void BeforeNodeExpand(object sender, TreeViewCancelEventArgs e) {
      // Only a node whose first child is a placeholder still needs building; once the placeholder
      // is replaced below, later expansions return here at once.
      ValueNodePlaceHolder vnoder = e.Node.FirstNode as ValueNodePlaceHolder;
      if (null == vnoder) {
        return;   // nothing to process
      }

      ValueNode vnode = e.Node as ValueNode;
      if (null == vnode) {
        return;   // unexpected
      }

      string sName = vnode.Text;
      object oValue = vnoder.Tag;

      // Builds one level of children in a temporary node; each child that can itself expand
      // carries its own placeholder.
      ValueNode vntree = ValueNode.CreateNodeHelper(sName, oValue, false);
      if (null != vntree) {
        // The new children are collected before vnode.Nodes.Clear() removes the placeholder, then
        // added back in a single AddRange.
        ValueNode[] nodes = new ValueNode[vntree.Nodes.Count];
        vntree.Nodes.CopyTo(nodes, 0);
        
        vnode.Nodes.Clear();
        vnode.Nodes.AddRange(nodes);
      }
    }
    #endregion

    /// <summary>
    /// Looks only at attributes declared on the value's runtime type itself (inherit false) and
    /// uses the first one found; null gives null.
    /// </summary>
    static DebuggerBrowsableAttribute GetDebuggerBrowsableAttribute(object value) {
      DebuggerBrowsableAttribute retVal = null;
      if (null != value) {
        Type t = value.GetType();
        object[] attributes = t.GetCustomAttributes(typeof(DebuggerBrowsableAttribute), false);
        if (attributes != null && attributes.Length > 0) {
          retVal = attributes[0] as DebuggerBrowsableAttribute;
        }
      }

      return retVal;
    }

    /// <summary>
    /// Same lookup as GetDebuggerBrowsableAttribute, for DebuggerDisplayAttribute.
    /// </summary>
    static DebuggerDisplayAttribute GetDebuggerDisplayAttribute(object value) {
      DebuggerDisplayAttribute retVal = null;
      if (null != value) {
        Type t = value.GetType();
        object[] attributes = t.GetCustomAttributes(typeof(DebuggerDisplayAttribute), false);
        if (attributes != null && attributes.Length > 0) {
          retVal = attributes[0] as DebuggerDisplayAttribute;
        }
      }

      return retVal;
    }

    #region Designer Generated Code

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing) {
        if (components != null) {
          components.Dispose();
        }
        // The lazily created brush and pen are not owned by components, so they are disposed here
        // separately.
        if (m_text_brush != null) {
          m_text_brush.Dispose();
        }
        if (m_dark_pen != null) {
          m_dark_pen.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// This method is required for Windows Forms designer support. Do not change the
    /// method contents inside the source code editor. The Forms designer might
    /// not be able to load this method if it was changed manually.
    /// </summary>
    void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DebugVariableList));
      System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("Node3");
      System.Windows.Forms.TreeNode treeNode2 = new System.Windows.Forms.TreeNode("Node4");
      System.Windows.Forms.TreeNode treeNode3 = new System.Windows.Forms.TreeNode("Node5");
      System.Windows.Forms.TreeNode treeNode4 = new System.Windows.Forms.TreeNode("Node0", new System.Windows.Forms.TreeNode[] {
            treeNode1,
            treeNode2,
            treeNode3});
      System.Windows.Forms.TreeNode treeNode5 = new System.Windows.Forms.TreeNode("Node6");
      System.Windows.Forms.TreeNode treeNode6 = new System.Windows.Forms.TreeNode("Node7");
      System.Windows.Forms.TreeNode treeNode7 = new System.Windows.Forms.TreeNode("Node8");
      System.Windows.Forms.TreeNode treeNode8 = new System.Windows.Forms.TreeNode("Node1", new System.Windows.Forms.TreeNode[] {
            treeNode5,
            treeNode6,
            treeNode7});
      System.Windows.Forms.TreeNode treeNode9 = new System.Windows.Forms.TreeNode("Node11");
      System.Windows.Forms.TreeNode treeNode10 = new System.Windows.Forms.TreeNode("Node12");
      System.Windows.Forms.TreeNode treeNode11 = new System.Windows.Forms.TreeNode("Node13");
      System.Windows.Forms.TreeNode treeNode12 = new System.Windows.Forms.TreeNode("Node9", new System.Windows.Forms.TreeNode[] {
            treeNode9,
            treeNode10,
            treeNode11});
      System.Windows.Forms.TreeNode treeNode13 = new System.Windows.Forms.TreeNode("Node14");
      System.Windows.Forms.TreeNode treeNode14 = new System.Windows.Forms.TreeNode("Node15");
      System.Windows.Forms.TreeNode treeNode15 = new System.Windows.Forms.TreeNode("Node16");
      System.Windows.Forms.TreeNode treeNode16 = new System.Windows.Forms.TreeNode("Node10", new System.Windows.Forms.TreeNode[] {
            treeNode13,
            treeNode14,
            treeNode15});
      System.Windows.Forms.TreeNode treeNode17 = new System.Windows.Forms.TreeNode("Node2", new System.Windows.Forms.TreeNode[] {
            treeNode12,
            treeNode16});
      ScriptEditor.GUI.MonkeyColumnBarBlock monkeyColumnBarBlock1 = new ScriptEditor.GUI.MonkeyColumnBarBlock();
      ScriptEditor.GUI.MonkeyColumnBarBlock monkeyColumnBarBlock2 = new ScriptEditor.GUI.MonkeyColumnBarBlock();
      ScriptEditor.GUI.MonkeyColumnBarBlock monkeyColumnBarBlock3 = new ScriptEditor.GUI.MonkeyColumnBarBlock();
      this.iconDataType = new System.Windows.Forms.ImageList(this.components);
      this.mnuTree = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.mnuCollapseAll = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuExpandAll = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuExpandTopLevel = new System.Windows.Forms.ToolStripMenuItem();
      this.Panel1 = new System.Windows.Forms.Panel();
      this.m_treeview_variables = new System.Windows.Forms.TreeView();
      this.m_columnHeaderBar = new ColumnBar();
      this.mnuTree.SuspendLayout();
      this.Panel1.SuspendLayout();
      this.SuspendLayout();
      // 
      // iconDataType
      // 
      for (int i = 0; i < 5; i++) this.iconDataType.Images.Add((System.Drawing.Image)resources.GetObject("iconDataType.Image" + i));
      this.iconDataType.TransparentColor = System.Drawing.Color.Magenta;
      this.iconDataType.Images.SetKeyName(0, "LocalVariable.png");
      this.iconDataType.Images.SetKeyName(1, "UnknownVariable2.png");
      this.iconDataType.Images.SetKeyName(2, "GlobalVariable.png");
      this.iconDataType.Images.SetKeyName(3, "ParameterVariable.png");
      this.iconDataType.Images.SetKeyName(4, "MemberVariable.png");
      // 
      // mnuTree
      // 
      this.mnuTree.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuCollapseAll,
            this.mnuExpandAll,
            this.mnuExpandTopLevel});
      this.mnuTree.Name = "mnuTree";
      this.mnuTree.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
      this.mnuTree.ShowImageMargin = false;
      this.mnuTree.ShowItemToolTips = false;
      this.mnuTree.Size = new System.Drawing.Size(136, 70);
      // 
      // mnuCollapseAll
      // 
      this.mnuCollapseAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
      this.mnuCollapseAll.Name = "mnuCollapseAll";
      this.mnuCollapseAll.Size = new System.Drawing.Size(135, 22);
      this.mnuCollapseAll.Text = "Collapse all";
      this.mnuCollapseAll.Click += new System.EventHandler(this.CollapseAllMenuClickEvent);
      // 
      // mnuExpandAll
      // 
      this.mnuExpandAll.Name = "mnuExpandAll";
      this.mnuExpandAll.Size = new System.Drawing.Size(135, 22);
      this.mnuExpandAll.Text = "Expand all";
      this.mnuExpandAll.Click += new System.EventHandler(this.ExpandAllMenuClickEvent);
      // 
      // mnuExpandTopLevel
      // 
      this.mnuExpandTopLevel.Name = "mnuExpandTopLevel";
      this.mnuExpandTopLevel.Size = new System.Drawing.Size(135, 22);
      this.mnuExpandTopLevel.Text = "Expand top level";
      this.mnuExpandTopLevel.Click += new System.EventHandler(this.ExpandTopLevelMenuClickEvent);
      // 
      // Panel1
      // 
      this.Panel1.AutoScroll = true;
      this.Panel1.Controls.Add(this.m_treeview_variables);
      this.Panel1.Controls.Add(this.m_columnHeaderBar);
      this.Panel1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.Panel1.Location = new System.Drawing.Point(0, 0);
      this.Panel1.Name = "Panel1";
      this.Panel1.Size = new System.Drawing.Size(462, 207);
      this.Panel1.TabIndex = 7;
      // 
      // m_treeview_variables
      // 
      this.m_treeview_variables.BackColor = System.Drawing.SystemColors.Window;
      this.m_treeview_variables.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.m_treeview_variables.ContextMenuStrip = this.mnuTree;
      this.m_treeview_variables.Dock = System.Windows.Forms.DockStyle.Fill;
      this.m_treeview_variables.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawText;
      this.m_treeview_variables.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.m_treeview_variables.FullRowSelect = true;
      this.m_treeview_variables.HideSelection = false;
      this.m_treeview_variables.ImageIndex = 0;
      this.m_treeview_variables.ImageList = this.iconDataType;
      this.m_treeview_variables.ItemHeight = 18;
      this.m_treeview_variables.Location = new System.Drawing.Point(0, 20);
      this.m_treeview_variables.Name = "m_treeview_variables";
      treeNode1.ImageIndex = 2;
      treeNode1.Name = "Node3";
      treeNode1.Text = "Node3";
      treeNode2.ImageIndex = 3;
      treeNode2.Name = "Node4";
      treeNode2.Text = "Node4";
      treeNode3.Name = "Node5";
      treeNode3.Text = "Node5";
      treeNode4.ImageIndex = 1;
      treeNode4.Name = "Node0";
      treeNode4.Text = "Node0";
      treeNode5.Name = "Node6";
      treeNode5.Text = "Node6";
      treeNode6.Name = "Node7";
      treeNode6.Text = "Node7";
      treeNode7.Name = "Node8";
      treeNode7.Text = "Node8";
      treeNode8.Name = "Node1";
      treeNode8.Text = "Node1";
      treeNode9.Name = "Node11";
      treeNode9.Text = "Node11";
      treeNode10.Name = "Node12";
      treeNode10.Text = "Node12";
      treeNode11.Name = "Node13";
      treeNode11.Text = "Node13";
      treeNode12.Name = "Node9";
      treeNode12.Text = "Node9";
      treeNode13.Name = "Node14";
      treeNode13.Text = "Node14";
      treeNode14.Name = "Node15";
      treeNode14.Text = "Node15";
      treeNode15.Name = "Node16";
      treeNode15.Text = "Node16";
      treeNode16.Name = "Node10";
      treeNode16.Text = "Node10";
      treeNode17.Name = "Node2";
      treeNode17.Text = "Node2";
      this.m_treeview_variables.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode4,
            treeNode8,
            treeNode17});
      this.m_treeview_variables.SelectedImageIndex = 0;
      this.m_treeview_variables.Size = new System.Drawing.Size(462, 187);
      this.m_treeview_variables.TabIndex = 8;
      this.m_treeview_variables.DrawNode += new System.Windows.Forms.DrawTreeNodeEventHandler(this.VariableListDrawNodeEvent);
      this.m_treeview_variables.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.BeforeNodeExpand);
      // 
      // m_columnHeaderBar
      // 
      monkeyColumnBarBlock1.Header = "Name";
      monkeyColumnBarBlock1.MinWidth = 100;
      monkeyColumnBarBlock1.Width = 30d;
      monkeyColumnBarBlock2.Header = "Value";
      monkeyColumnBarBlock2.MinWidth = 50;
      monkeyColumnBarBlock2.Width = 45d;
      monkeyColumnBarBlock3.Header = "Type";
      monkeyColumnBarBlock3.MinWidth = 2;
      monkeyColumnBarBlock3.Width = 25d;
      this.m_columnHeaderBar.ColumnCollection = new ScriptEditor.GUI.MonkeyColumnBarBlock[] {
        monkeyColumnBarBlock1,
        monkeyColumnBarBlock2,
        monkeyColumnBarBlock3};
      this.m_columnHeaderBar.Dock = System.Windows.Forms.DockStyle.Top;
      this.m_columnHeaderBar.Location = new System.Drawing.Point(0, 0);
      this.m_columnHeaderBar.Name = "m_columnHeaderBar";
      this.m_columnHeaderBar.Size = new System.Drawing.Size(462, 20);
      this.m_columnHeaderBar.TabIndex = 7;
      this.m_columnHeaderBar.ColumnLayoutChanged += new System.EventHandler(this.ColumnLayoutChangedEvent);
      // 
      // DebugVariableList
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.Panel1);
      this.DoubleBuffered = true;
      this.Name = "DebugVariableList";
      this.Size = new System.Drawing.Size(462, 207);
      this.mnuTree.ResumeLayout(false);
      this.Panel1.ResumeLayout(false);
      this.ResumeLayout(false);

    }
    #endregion
  }}
