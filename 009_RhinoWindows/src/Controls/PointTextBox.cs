/*
 * An editable 3D point control whose template supplies X, Y and Z decimal boxes and a label. The
 * point is held twice: as the Point3d Value and as the doubles XValue, YValue and ZValue. Change
 * callbacks keep the two in step in either direction. Setting Value pushes its components into the
 * three doubles, and setting one double copies the current Value, replaces that coordinate and
 * writes it back. Each change of Value, LabelText or LabelForegroundColor raises a bubbling routed
 * event with old and new values, and focus entering the control moves on to the X box.
 */
using System.Windows;
using Rhino.Geometry;
using System.Windows.Controls;
using System.Windows.Media;
using System;

namespace RhinoWindows.Controls
{
  [TemplatePart(Name = PART_XTextBox, Type = typeof(DecimalTextBox))]
  [TemplatePart(Name = PART_YTextBox, Type = typeof(DecimalTextBox))]
  [TemplatePart(Name = PART_ZTextBox, Type = typeof(DecimalTextBox))]
  [TemplatePart(Name = Part_Label, Type = typeof(ContentControl))]
  public class PointTextBox : Control
  {
    #region template parts

    internal const string PART_XTextBox = "PART_XTextBox";
    internal const string PART_YTextBox = "PART_YTextBox";
    internal const string PART_ZTextBox = "PART_ZTextBox";
    internal const string Part_Label = "Part_Label";

    #endregion
    #region ctor .cctor

    /// <summary>
    /// Value defaults to the origin and the three coordinates to 0, so both views agree before
    /// anything is set.
    /// </summary>
    static PointTextBox()
    {
      ValueProperty =
        DependencyProperty.Register(
          "Value", typeof(Point3d), typeof(PointTextBox),
          new FrameworkPropertyMetadata(
            Point3d.Origin,
            FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
            OnValueChanged
            ));

      ValueChangedEvent =
        EventManager.RegisterRoutedEvent(
          "ValueChanged", RoutingStrategy.Bubble,
          typeof(RoutedPropertyChangedEventHandler<Point3d>), typeof(PointTextBox)
          );

      XValueProperty =
        DependencyProperty.Register(
          "XValue", typeof(double), typeof(PointTextBox),
          new FrameworkPropertyMetadata(
            0.0,
            FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
            OnValueXyzChanged
            ));

      YValueProperty =
        DependencyProperty.Register(
          "YValue", typeof(double), typeof(PointTextBox),
          new FrameworkPropertyMetadata(
            0.0,
            FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
            OnValueXyzChanged
            ));

      ZValueProperty =
        DependencyProperty.Register(
          "ZValue", typeof(double), typeof(PointTextBox),
          new FrameworkPropertyMetadata(
            0.0,
            FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
            OnValueXyzChanged
            ));

      // IsReadOnly, unlike the others, uses plain UI metadata, so bindings to it are one-way
      // unless made two-way explicitly.
      IsReadOnlyProperty =
        DependencyProperty.Register(
          "IsReadOnly", typeof(bool), typeof(PointTextBox), new UIPropertyMetadata(false, OnReadOnlyChanged));

      // LabelText starts as null; the coerce callback turns any null set later into an empty
      // string.
      LabelTextProperty =
        DependencyProperty.Register(
          "LabelText", typeof(string), typeof(PointTextBox),
          new FrameworkPropertyMetadata(
            null,
            FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
            OnLabelTextChanged,
            CoerceLabelText
            )
          );
      LableTextChangedEvent =
        EventManager.RegisterRoutedEvent(
          "LabelTextChanged", RoutingStrategy.Bubble,
          typeof(RoutedPropertyChangedEventHandler<string>), typeof(PointTextBox)
          );

      LabelForegroundColorProperty =
        DependencyProperty.Register(
          "LabelForegroundColor", typeof(Color), typeof(PointTextBox),
          new FrameworkPropertyMetadata(
            SystemColors.GrayTextColor,
            FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
            OnLabelForegroundColorChanged,
            CoerceLabelForegroundColor
            )
          );
      LableForegroundColorChangedEvent =
         EventManager.RegisterRoutedEvent(
           "LabelForegroundColorChanged", RoutingStrategy.Bubble,
           typeof(RoutedPropertyChangedEventHandler<Color>), typeof(PointTextBox)
           );

      var type = typeof(PointTextBox);
      // These overrides apply only to PointTextBox: its themed style, plus a one-pixel border in
      // the system active-border brush unless a style or local value says otherwise.
      DefaultStyleKeyProperty.OverrideMetadata(
        type,
        new FrameworkPropertyMetadata(type));
      BorderThicknessProperty.OverrideMetadata(
        type,
        new FrameworkPropertyMetadata(new Thickness(1)));
      BorderBrushProperty.OverrideMetadata(
        type,
        new FrameworkPropertyMetadata(SystemColors.ActiveBorderBrush));
    }

    protected override void OnGotFocus(RoutedEventArgs e)
    {
      base.OnGotFocus(e);
      // Focus landing on the control itself is passed to the X box when the template provides one
      // that can take focus; otherwise it stays here.
      var box = GetTemplateChild(PART_XTextBox) as DecimalTextBox;
      if (box == null || !box.Focusable)
        return;
      box.Focus();
    }

    #endregion ctor .cctor

    #region Value (DependencyProperty)

    /// <summary>Default <see cref="Point3d"/> value for the textbox. Has two way binding by default.</summary>
    public static DependencyProperty ValueProperty;

    public Point3d Value
    {
      get { return (Point3d)GetValue(ValueProperty); }
      set { SetValue(ValueProperty, value); }
    }

    #endregion

    #region ValueChanged (RoutedEvent)

    public static readonly RoutedEvent ValueChangedEvent;
    static void OnValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
      var instance = sender as PointTextBox;
      if (instance == null)
        return;
      var oldValue = (Point3d)e.OldValue;
      var newValue = (Point3d)e.NewValue;
      // Writing the components triggers OnValueXyzChanged, which reads the already-updated Value,
      // so its write-back finds no change and the round trip stops. Example: from the origin,
      // setting Value to (1,2,3) sets XValue to 1; the callback rebuilds (1,2,3), which equals
      // Value, so nothing more happens.
      instance.XValue = newValue.X;
      instance.YValue = newValue.Y;
      instance.ZValue = newValue.Z;
      // Raised after the components are in step, so handlers see matching XValue, YValue and
      // ZValue.
      instance.OnValueChanged(oldValue, newValue);
    }

    public event RoutedPropertyChangedEventHandler<Point3d> ValueChanged
    {
      add { AddHandler(ValueChangedEvent, value); }
      remove { RemoveHandler(ValueChangedEvent, value); }
    }
    private void OnValueChanged(Point3d oldValue, Point3d newValue)
    {
      // RoutedEvent must be set on the args for RaiseEvent to route them.
      var args = new RoutedPropertyChangedEventArgs<Point3d>(oldValue, newValue) { RoutedEvent = ValueChangedEvent };
      RaiseEvent(args);
    }
    #endregion

    #region X-Y-Z Value (DependencyProperty) - Internal use only

    public static DependencyProperty XValueProperty;

    public static DependencyProperty YValueProperty;

    public static DependencyProperty ZValueProperty;

    public double XValue
    {
      get { return (double)GetValue(XValueProperty); }
      set { SetValue(XValueProperty, value); }
    }

    public double YValue
    {
      get { return (double)GetValue(YValueProperty); }
      set { SetValue(YValueProperty, value); }
    }

    public double ZValue
    {
      get { return (double)GetValue(ZValueProperty); }
      set { SetValue(ZValueProperty, value); }
    }

    /// <summary>
    /// Shared by all three coordinate properties; e.Property tells which one changed.
    /// </summary>
    static void OnValueXyzChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
      var instance = sender as PointTextBox;
      if (instance == null)
        return;

      // Value returns a copy of the struct, so the change is made on the local and written back
      // through the setter.
      var point = instance.Value;
      if (e.Property == XValueProperty)
      {
        point.X = (double)e.NewValue;
      }
      else if (e.Property == YValueProperty)
      {
        point.Y = (double)e.NewValue;
      }
      else if (e.Property == ZValueProperty)
      {
        point.Z = (double)e.NewValue;
      }
      // Example: with Value (1,2,3), setting XValue to 5 gives (5,2,3). OnValueChanged then sets
      // XValue to 5 again, which is unchanged and fires nothing, and ValueChanged reports (1,2,3)
      // to (5,2,3).
      instance.Value = point;
    }
    #endregion

    #region IsReadonly

    public static readonly DependencyProperty IsReadOnlyProperty;

    public bool IsReadOnly
    {
      get { return (bool)GetValue(IsReadOnlyProperty); }
      set { SetValue(IsReadOnlyProperty, value); }
    }

    static void OnReadOnlyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
    {
      var instance = dependencyObject as PointTextBox;
      if (instance != null)
        instance.OnReadOnlyChanged((bool)e.OldValue, (bool)e.NewValue);
    }

    /// <summary>
    /// Empty hook called with the old and new flag on every change; derived classes can override it
    /// to respond.
    /// </summary>
    protected virtual void OnReadOnlyChanged(bool oldValue, bool newValue)
    {
    }

    #endregion

    #region LabelText (DependencyProperty)

    public static readonly DependencyProperty LabelTextProperty;

    public string LabelText
    {
      get { return GetValue(LabelTextProperty) as string; }
      set { SetValue(LabelTextProperty, value); }
    }
    #endregion

    #region LabelTextChanged (RoutedEvent)

    /// <summary>
    /// Backs the LabelTextChanged event; it is protected, so derived classes can raise or handle it
    /// by identifier.
    /// </summary>
    protected static readonly RoutedEvent LableTextChangedEvent;

    static void OnLabelTextChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
      var instance = sender as PointTextBox;
      if (instance == null)
        return;
      // Values arrive after coercion, so a null that was set shows up here as an empty string.
      var oldValue = e.OldValue as string;
      var newValue = e.NewValue as string;
      instance.OnLabelTextChanged(oldValue, newValue);
    }

    public event RoutedPropertyChangedEventHandler<string> LabelTextChanged
    {
      add { AddHandler(LableTextChangedEvent, value); }
      remove { RemoveHandler(LableTextChangedEvent, value); }
    }
    /// <summary>
    /// Virtual, so subclasses can extend it; an override that skips base stops LabelTextChanged
    /// from being raised.
    /// </summary>
    protected virtual void OnLabelTextChanged(string oldValue, string newValue)
    {
      var args = new RoutedPropertyChangedEventArgs<string>(oldValue, newValue) { RoutedEvent = LableTextChangedEvent };
      RaiseEvent(args);
    }

    static object CoerceLabelText(DependencyObject element, object value)
    {
      string s = value as string;
      // Any null or non-string value becomes the empty string, so the label never holds null once
      // a value has been set.
      return s ?? "";
    }
    #endregion

    #region LabelForegroundColor (DependencyProperty)

    public static readonly DependencyProperty LabelForegroundColorProperty;

    public Color LabelForegroundColor
    {
      get { return (Color)GetValue(LabelForegroundColorProperty); }
      set { SetValue(LabelForegroundColorProperty, value); }
    }
    #endregion
    #region LabelForegroundColorChanged (RoutedEvent)

    protected static readonly RoutedEvent LableForegroundColorChangedEvent;

    /// <summary>
    /// Same pattern as the label text: the old and new colors go to the virtual method that raises
    /// the routed event.
    /// </summary>
    static void OnLabelForegroundColorChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
      var instance = sender as PointTextBox;
      if (instance == null)
        return;
      var oldValue = (Color)e.OldValue;
      var newValue = (Color)e.NewValue;
      instance.OnLabelForegroundColorChanged(oldValue, newValue);
    }

    public event RoutedPropertyChangedEventHandler<Color> LabelForegroundColorChanged
    {
      add { AddHandler(LableForegroundColorChangedEvent, value); }
      remove { RemoveHandler(LableForegroundColorChangedEvent, value); }
    }
    /// <summary>
    /// Overrides must call base for LabelForegroundColorChanged to reach handlers.
    /// </summary>
    protected virtual void OnLabelForegroundColorChanged(Color oldValue, Color newValue)
    {
      var args = new RoutedPropertyChangedEventArgs<Color>(oldValue, newValue) { RoutedEvent = LableForegroundColorChangedEvent };
      RaiseEvent(args);
    }

    /// <summary>
    /// Returns the incoming color unchanged, so coercion constrains nothing; the cast relies on the
    /// property's registered Color type.
    /// </summary>
    static object CoerceLabelForegroundColor(DependencyObject element, object value)
    {
      var color = (Color)value;
      return color;
    }
    #endregion
  }
}
