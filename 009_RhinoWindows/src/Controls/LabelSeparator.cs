/*
 * A lookless label-and-separator control whose look comes from the default style for its type,
 * which is expected to supply the PART_Label and PART_Border parts. It exposes Color and Text as
 * dependency properties that bind two-way by default. A static change callback for each property
 * hands the old and new values to an instance method. That method raises a bubbling routed event,
 * ColorChanged or TextChanged, so ancestors can react without subscribing to the control itself.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RhinoWindows.Controls
{
  [TemplatePart(Name = PART_Label, Type = typeof(ContentControl))]
  [TemplatePart(Name = PART_Border, Type = typeof(Decorator))]
  public class LabelSeparator : Control
  {
    #region template parts

    internal const string PART_Label = "PART_Label";
    internal const string PART_Border = "PART_Border";

    #endregion

    #region ctor .cctor

    public LabelSeparator()
    {
      // Not a tab stop, so Tab navigation skips it.
      IsTabStop = false;
    }

    /// <summary>
    /// Color defaults to the system control-text color and Text to "Label"; WPF calls the change
    /// callbacks only when the effective value actually changes.
    /// </summary>
    static LabelSeparator()
    {
      ColorProperty =
        DependencyProperty.Register(
          "Color", typeof(Color), typeof(LabelSeparator),
          new FrameworkPropertyMetadata(
            SystemColors.ControlTextColor,
            FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
            OnColorChanged
            )
          );
      ColorChangedEvent =
        EventManager.RegisterRoutedEvent(
          "ColorChanged", RoutingStrategy.Bubble,
          typeof(RoutedPropertyChangedEventHandler<Color>), typeof(LabelSeparator)
          );

      TextProperty =
        DependencyProperty.Register(
          "Text", typeof(string), typeof(LabelSeparator),
          new FrameworkPropertyMetadata(
            "Label",
            FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
            OnTextChanged
            )
          );

      TextChangedEvent =
        EventManager.RegisterRoutedEvent(
          "TextChanged", RoutingStrategy.Bubble,
          typeof(RoutedPropertyChangedEventHandler<string>), typeof(LabelSeparator)
          );
      // Makes the theme style keyed on LabelSeparator apply instead of one for a base type.
      DefaultStyleKeyProperty.OverrideMetadata(typeof(LabelSeparator), new FrameworkPropertyMetadata(typeof(LabelSeparator)));
    }

    #endregion

    #region Color (DependencyProperty)

    public static DependencyProperty ColorProperty;

    public Color Color
    {
      get { return (Color)GetValue(ColorProperty); }
      set { SetValue(ColorProperty, value); }
    }
    #endregion

    #region ColorChanged (RoutedEvent)

    public static readonly RoutedEvent ColorChangedEvent;
    static void OnColorChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
      // Guards against the callback reaching an object of another type; nothing is raised then.
      var instance = sender as LabelSeparator;
      if (instance == null)
        return;
      var oldValue = (Color)e.OldValue;
      var newValue = (Color)e.NewValue;
      instance.OnColorChanged(oldValue, newValue);
    }

    /// <summary>
    /// Wraps the routed event as a CLR event; handlers go through AddHandler, so they run when the
    /// event is raised on or bubbles through this element.
    /// </summary>
    public event RoutedPropertyChangedEventHandler<Color> ColorChanged
    {
      add { AddHandler(ColorChangedEvent, value); }
      remove { RemoveHandler(ColorChangedEvent, value); }
    }
    private void OnColorChanged(Color oldValue, Color newValue)
    {
      // RaiseEvent needs RoutedEvent set on the args, or it throws.
      var args = new RoutedPropertyChangedEventArgs<Color>(oldValue, newValue) { RoutedEvent = ColorChangedEvent };
      RaiseEvent(args);
    }
    #endregion

    #region Text (DependencyProperty)

    public static DependencyProperty TextProperty;
    public string Text
    {
      get { return (string)GetValue(TextProperty); }
      set { SetValue(TextProperty, value); }
    }
    #endregion

    #region TextChanged (RoutedEvent)

    public static readonly RoutedEvent TextChangedEvent;
    static void OnTextChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
      var instance = sender as LabelSeparator;
      if (instance == null)
        return;
      // Text can be null, so the casts pass null values through to the event args.
      var oldValue = (string)e.OldValue;
      var newValue = (string)e.NewValue;
      instance.OnTextChanged(oldValue, newValue);
    }

    public event RoutedPropertyChangedEventHandler<string> TextChanged
    {
      add { AddHandler(TextChangedEvent, value); }
      remove { RemoveHandler(TextChangedEvent, value); }
    }
    private void OnTextChanged(string oldValue, string newValue)
    {
      var args = new RoutedPropertyChangedEventArgs<string>(oldValue, newValue) { RoutedEvent = TextChangedEvent };
      RaiseEvent(args);
    }
    #endregion
  }
}
