/*
 * Walks a WPF logical tree from a root element and replaces literal texts with the host's
 * localized strings. Values set by data binding are left alone.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RhinoWindows
{
  public static class Localization
  {
    /// <summary>
    /// Localizes the literal texts of an element tree (content, headers, text blocks, tool tips)
    /// through the host, with localizationObject naming whose strings they are.
    /// </summary>
    public static void LocalizeUiElement(FrameworkElement root, string contextPrefix, object localizationObject)
    {
      // Every string is looked up with id 0.
      Localize(root, localizationObject);
    }

    static void Localize(DependencyObject element, object localizationObject)
    {
      // A bound property is skipped so that its binding is not overwritten by a literal. Only a
      // ContentControl whose content is a string is changed, and a TextBlock is not checked as
      // one.
      if (element is TextBlock text && BindingOperationsIsLiteral(text, TextBlock.TextProperty))
        text.Text = Rhino.UI.Localization.LocalizeString(text.Text, localizationObject, 0);
      else if (element is ContentControl content && content.Content is string caption && BindingOperationsIsLiteral(content, ContentControl.ContentProperty))
        content.Content = Rhino.UI.Localization.LocalizeString(caption, localizationObject, 0);
      // Only string tool tips are localized. A tool tip given as an element is left as it is.
      if (element is FrameworkElement framework && framework.ToolTip is string tip)
        framework.ToolTip = Rhino.UI.Localization.LocalizeString(tip, localizationObject, 0);
      // Recurses through the logical tree. Children that are not DependencyObjects, such as plain
      // string content, are skipped.
      foreach (object child in LogicalTreeHelper.GetChildren(element))
        if (child is DependencyObject dependencyChild)
          Localize(dependencyChild, localizationObject);
    }

    static bool BindingOperationsIsLiteral(DependencyObject element, DependencyProperty property)
    {
      return !System.Windows.Data.BindingOperations.IsDataBound(element, property);
    }
  }
}
