using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using TextChangedEventArgs = System.Windows.Controls.TextChangedEventArgs;

namespace RhinoWindows.Controls
{
  /// <summary>
  /// Numeric entry with nullable limits and a default value. Text and Value are kept in step by
  /// SyncTextAndValueProperties, and the up and down buttons step Value by Increment.
  /// </summary>
  [TemplatePart(Name = PART_TextBox, Type = typeof(TextBox))]
  [TemplatePart(Name = PART_UpButton, Type = typeof(ButtonBase))]
  [TemplatePart(Name = PART_DownButton, Type = typeof(ButtonBase))]
  public class DecimalTextBox : Control
  {
    internal const string PART_TextBox = "PART_TextBox";
    internal const string PART_UpButton = "PART_UpButton";
    internal const string PART_DownButton = "PART_DownButton";

    /// <summary>
    /// DefaultValue property enables setting Default value for the decimal text box, when one
    /// isn't explicitly set. The default value is set in the DefaultValue property if one isn't
    /// explicitly set for Value. You can use to force the control to show the default when the user
    /// deletes the text and move the focus away.
    /// </summary>
    public static readonly DependencyProperty DefaultValueProperty
      = DependencyProperty.Register(
        "DefaultValue", typeof(decimal?), typeof(DecimalTextBox),
        new FrameworkPropertyMetadata(null,
          FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnDefaultValueChanged));

    /// <summary>
    /// DefaultValue property's changed event.
    /// </summary>
    protected static readonly RoutedEvent DefaultValueChangedEvent
      = EventManager.RegisterRoutedEvent(
        "DefaultValueChanged", RoutingStrategy.Bubble,
        typeof(RoutedPropertyChangedEventHandler<decimal?>), typeof(DecimalTextBox));

    /// <summary>
    /// Underlying Value property through which you can get or set the decimal value to the control.
    /// </summary>
    public static readonly DependencyProperty ValueProperty
      = DependencyProperty.Register(
        "Value", typeof(decimal?), typeof(DecimalTextBox),
        new FrameworkPropertyMetadata(null,
          FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValue));

    /// <summary>
    /// Value property's changed event.
    /// </summary>
    protected static readonly RoutedEvent ValueChangedEvent
      = EventManager.RegisterRoutedEvent(
        "ValueChanged", RoutingStrategy.Bubble,
        typeof(RoutedPropertyChangedEventHandler<decimal?>), typeof(DecimalTextBox));

    /// <summary>
    /// Defines the minimum value for the decimal text box. If the value exceeds the min, then min
    /// is set as the value in Value property.
    /// </summary>
    public static readonly DependencyProperty MinimumProperty
      = DependencyProperty.Register(
        "Minimum", typeof(decimal?), typeof(DecimalTextBox),
        new FrameworkPropertyMetadata(null,
          FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnMinimumChanged, CoerceMinimum));

    /// <summary>
    /// Minimum poperty's changed event.
    /// </summary>
    protected static readonly RoutedEvent MinimumChangedEvent
      = EventManager.RegisterRoutedEvent(
        "MinimumChanged", RoutingStrategy.Bubble,
        typeof(RoutedPropertyChangedEventHandler<decimal?>), typeof(DecimalTextBox));

    /// <summary>
    /// Defines the maximum value for the decimal text box. If the value exceeds the max, then max
    /// is set as the value in Value property.
    /// </summary>
    public static readonly DependencyProperty MaximumProperty
      = DependencyProperty.Register(
        "Maximum", typeof(decimal?), typeof(DecimalTextBox),
        new FrameworkPropertyMetadata(null,
          FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnMaximumChanged, CoerceMaximum));

    /// <summary>
    /// Maximum property' changed event.
    /// </summary>
    public static readonly RoutedEvent MaximumChangedEvent
      = EventManager.RegisterRoutedEvent(
        "MaximumChanged", RoutingStrategy.Bubble,
        typeof(RoutedPropertyChangedEventHandler<decimal?>), typeof(DecimalTextBox));

    /// <summary>
    /// Increment property determines the numeric value by which the value in Value property gets
    /// incremented or decrmented when the up and down arrows are clicked.
    /// </summary>
    public static readonly DependencyProperty IncrementProperty
      = DependencyProperty.Register(
        "Increment", typeof(decimal), typeof(DecimalTextBox),
        new FrameworkPropertyMetadata(0.1M,
          FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIncrementChanged,
          CoerceIncrement));

    /// <summary>
    /// Increment prop's changed event.
    /// </summary>
    public static readonly RoutedEvent IncrementChangedEvent
      = EventManager.RegisterRoutedEvent(
        "IncrementChanged", RoutingStrategy.Bubble,
        typeof(RoutedPropertyChangedEventHandler<decimal>), typeof(DecimalTextBox));

    /// <summary>
    /// Text property refers to the string format of the decimal value in Value property. Use this
    /// to enable two way binding to textboxes (that use UpdateSourceTrigger.LostFocus). With the
    /// default binding behavior, the changes to Text property are committed only when the focus is
    /// moved away. If you wish to commit the changes onto Value property when the text changes, use
    /// the Binding property like { Text,
    /// UpdateSourceTrigger=PropertyChanged }.
    /// </summary>
    public static readonly DependencyProperty TextProperty
      = DependencyProperty.Register(
        "Text", typeof(string), typeof(DecimalTextBox),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
          OnTextChanged, null, false, UpdateSourceTrigger.LostFocus));

    /// <summary>
    /// Decimal places to be displayed when formatting the value. The default value is four.
    /// </summary>
    public static readonly DependencyProperty DecimalPlacesProperty
      = DependencyProperty.Register(
        "DecimalPlaces", typeof(int), typeof(DecimalTextBox),
        new FrameworkPropertyMetadata(4, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
          OnDecimalPlacesChanged, CoerceDecimalPlaces));

    /// <summary>
    /// DecimalPlaces property's changed event.
    /// </summary>
    protected static readonly RoutedEvent DecimalPlacesChangedEvent
      = EventManager.RegisterRoutedEvent(
        "DecimalPlacesChanged", RoutingStrategy.Bubble,
        typeof(RoutedPropertyChangedEventHandler<int>), typeof(DecimalTextBox));

    /// <summary>
    /// Set this property to true to display the control in ReadOnly mode.
    /// </summary>
    public static readonly DependencyProperty IsReadOnlyProperty
      = DependencyProperty.Register(
        "IsReadOnly", typeof(bool), typeof(DecimalTextBox),
        new UIPropertyMetadata(false, OnReadOnlyChanged));

    /// <summary>
    /// Boolean value that indicates whether the value of the control should be updated when the
    /// arrow buttons are released.
    /// </summary>
    public static readonly DependencyProperty UpdateOnEndScrollProperty
      = DependencyProperty.Register(
        "UpdateOnEndScroll", typeof(bool), typeof(DecimalTextBox),
        new UIPropertyMetadata(false, OnUpdateOnEndScrollChanged));

    /// <summary>
    /// Controls the visibility of the arrows that increase/decrease the Value property.
    /// Just set it to Visibility.Hidden, if you don't wish to hide them.
    /// </summary>
    public static readonly DependencyProperty ArrowsVisibilityProperty
      = DependencyProperty.Register(
        "ArrowsVisibility", typeof(Visibility), typeof(DecimalTextBox),
        new UIPropertyMetadata(Visibility.Visible, OnArrowsVisibilityChanged));

    /// <summary>
    /// String value displayed in the control.
    /// </summary>
    public static readonly DependencyProperty LabelTextProperty
      = DependencyProperty.Register(
        "LabelText", typeof(string), typeof(DecimalTextBox),
        new FrameworkPropertyMetadata(null,
          FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnLabelTextChanged, CoerceLabelText));

    /// <summary>
    /// LabelText property's changed event.
    /// </summary>
    protected static readonly RoutedEvent LableTextChangedEvent
      = EventManager.RegisterRoutedEvent(
        "LabelTextChanged", RoutingStrategy.Bubble,
        typeof(RoutedPropertyChangedEventHandler<string>), typeof(DecimalTextBox));

    /// <summary>
    /// Color of the Label Text.
    /// </summary>
    public static readonly DependencyProperty LabelForegroundColorProperty
      = DependencyProperty.Register(
        "LabelForegroundColor", typeof(Color), typeof(DecimalTextBox),
        new FrameworkPropertyMetadata(SystemColors.GrayTextColor,
          FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnLabelForegroundColorChanged, 
          CoerceLabelForegroundColor));

    /// <summary>
    /// LabelForegroundColor property's changed event.
    /// </summary>
    protected static readonly RoutedEvent LableForegroundColorChangedEvent
      = EventManager.RegisterRoutedEvent(
        "LabelForegroundColorChanged", RoutingStrategy.Bubble,
        typeof(RoutedPropertyChangedEventHandler<Color>), typeof(DecimalTextBox));

    /// <summary>
    /// The default style key points to this type, so the theme style supplies the template with the
    /// PART_ names below.
    /// </summary>
    static DecimalTextBox()
    {
      Type thisType = typeof(DecimalTextBox);
      FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(thisType,
        new FrameworkPropertyMetadata(thisType));
      Control.BorderThicknessProperty.OverrideMetadata(thisType,
        new FrameworkPropertyMetadata(new Thickness(1)));
      Control.BorderBrushProperty.OverrideMetadata(thisType,
        new FrameworkPropertyMetadata(SystemColors.ActiveBorderBrush));
    }

    /// <summary>
    /// Invoked when input from TextBox is committed on to the Value Property.
    /// </summary>
    /// <returns>Returns true if value is committed successfully; Otherwise returns false.</returns>
    protected bool CommitTextChange()
    {
      // Parses Text into Value and returns false when the text does not parse or lies outside the
      // limits.
      return SyncTextAndValueProperties(true, Text);
    }

    /// <summary>
    /// Synchronizes the text and value dependency properties and returns true, if they are in sync
    /// or false if they are not. In certain conditions, we should be able to synchronize only the
    /// Text property with the Value property. Passing those conditions in <see
    /// cref="updateValueFromText"/> allows us to update Text property from Value property of the
    /// decimalTextBox. In this way we can sync from Value to Text or vice versa based on the
    /// condition. Even when we are synchronizing Text from Value, we need to handle cases when
    /// Value is null and Text is string.Empty. So, we need to return the flag using
    /// <see cref="textAndValuePropertiesInSync"/>.
    /// </summary>
    /// <param name="updateValueFromText">
    /// Flag that indicates whether Value should be updated from Text or Text should be updated from Value.
    /// </param>
    /// <param name="text">Text property value</param>
    /// <returns>Flag indicates whether synchronizing was successful or not.</returns>
    protected bool SyncTextAndValueProperties(bool updateValueFromText, string text)
    {
      // Setting Value inside this method raises OnValueChanged, which calls back in here. While a
      // sync is in progress, nested calls return true and do nothing.
      if (_isSyncingTextAndValueProperties)
        return true;

      _isSyncingTextAndValueProperties = true;

      bool textAndValuePropertiesInSync = true;

      try
      {
        if (updateValueFromText)
        {
          if (String.IsNullOrEmpty(text))
          {
            decimal? defaultValue = DefaultValue;
            // Empty text falls back to DefaultValue, or else to the last non-null Value. Value
            // becomes null here only when neither has ever been set.
            Value = defaultValue.HasValue
              ? defaultValue.GetValueOrDefault() : _previousNonNullValue;
          }
          else
          {
            try
            {
              decimal? newValue = ConvertStringToValue(text);

              if (!Equals(newValue, Value))
                Value = newValue;
            }
            catch (Exception)
            {
              // Parse failures and out-of-range values both land here. Value keeps its previous
              // content and the method reports false.
              textAndValuePropertiesInSync = false;
            }
          }
        }

        // When the sync starts from typing in the inner TextBox, neither Text nor the box is
        // rewritten. Reformatting here would replace what the user is typing on every keystroke.
        if (!_isFromTextBoxTextChanged)
        {
          // Cleared text that resolved to DefaultValue stays empty instead of showing the default.
          // For example, with DefaultValue 0, deleting the text sets Value to 0 and leaves the box
          // blank.
          bool textNotDefaultValueButValueIsDefaultValue
            = String.IsNullOrEmpty(Text) && Equals(Value, DefaultValue);
          if (!textNotDefaultValueButValueIsDefaultValue)
            Text = ConvertValueToString();

          if (_textBox != null)
            _textBox.Text = Text;
        }

        // After a failed parse of typed text, the buttons keep their state, because Value did not
        // change.
        if (!_isFromTextBoxTextChanged || textAndValuePropertiesInSync)
          EnableUpDownButtons();
      }
      finally
      {
        _isSyncingTextAndValueProperties = false;
      }

      return textAndValuePropertiesInSync;
    }

    /// <summary>
    /// Either side null compares false, so a missing limit means no bound on that side.
    /// </summary>
    private static bool IsLessThan(decimal? d1, decimal? d2)
    {
      return (d1.HasValue) && (d2.HasValue) && (d1.Value < d2.Value);
    }

    private static bool IsMoreThan(decimal? d1, decimal? d2)
    {
      return (d1.HasValue) && (d2.HasValue) && (d1.Value > d2.Value);
    }

    /// <summary>
    /// Invoked to determine whether given value falls with in Minimum and Maximum
    /// constraints.
    /// </summary>
    /// <param name="value">Value to determine.</param>
    protected decimal? IsValueInRange(decimal? value)
    {
      if (IsLessThan(value, Minimum))
        throw new ArgumentOutOfRangeException(
          "Minimum", string.Format("Value must be greater than minimum value of {0}", Minimum));

      if (IsMoreThan(value, Maximum))
        throw new ArgumentOutOfRangeException(
          "Maximum", string.Format("Value must be less than maximum value of {0}", Maximum));

      return value;
    }

    /// <summary>
    /// Invoked when Text is formatted to a decimal value for Value property.
    /// </summary>
    /// <param name="text">Text to convert.</param>
    protected virtual decimal? ConvertStringToValue(string text)
    {
      if (string.IsNullOrWhiteSpace(text))
        return null;

      string formatedString = ConvertValueToString();

      // Text that matches the current formatted value returns Value unchanged, so committing does
      // not round it. For example, Value 1.23456 with DecimalPlaces 4 shows "1.2346", and
      // committing that text keeps 1.23456 instead of 1.2346.
      if (text.Equals(formatedString))
        return Value;

      IFormatProvider culture = CultureInfo;

      // Parsing uses the same CultureInfo as formatting, which is invariant by default, so the
      // control's own output parses back. Exponents are accepted, so "1e3" gives 1000.
      var result = decimal.Parse(text,
        NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite |
        NumberStyles.AllowLeadingSign | NumberStyles.AllowTrailingSign |
        NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent,
        culture);

      // Throws ArgumentOutOfRangeException when the value falls outside the limits. A value equal
      // to a limit is accepted.
      var isValueInRange = IsValueInRange(result);

      return isValueInRange;
    }

    /// <summary>
    /// Invoked to Convert Value to String.
    /// </summary>
    protected string ConvertValueToString()
    {
      return ConvertValueToString(Value);
    }

    /// <summary>
    /// Invoked to Convert the value provided to string.
    /// </summary>
    /// <param name="value">Value to convert.</param>
    protected string ConvertValueToString(decimal? value)
    {
      if (!value.HasValue)
        return string.Empty;

      // DecimalPlaces is coerced to 0 or more, so the count is always appended. The N format adds
      // group separators; for example, 1234.5 with 2 places gives "1,234.50" in the invariant
      // culture. That is why parsing allows thousands separators.
      string format = "N" + (DecimalPlaces >= 0
        ? DecimalPlaces.ToString(CultureInfo.InvariantCulture) : "");

      return value.Value.ToString(format, CultureInfo);
    }

    private void EnableUpDownButtons()
    {
      bool enableUp = true;
      bool enableDown = true;

      if (IsReadOnly)
        enableUp = enableDown = false;
      else
      {
        // With no value, there is nothing to step from, so both buttons are off.
        if (!Value.HasValue)
          enableUp = enableDown = false;
        else
        {
          // A button is disabled when a full step would cross the limit, even if some room
          // remains. For example, Value 9.95, Maximum 10 and Increment 0.1 disable the up button.
          if (Maximum.HasValue && (Value.Value + Increment > Maximum.Value))
            enableUp = false;

          if (Minimum.HasValue && (Value.Value - Increment < Minimum.Value))
            enableDown = false;
        }
      }

      if (_upButton != null)
        _upButton.IsEnabled = enableUp;

      if (_downButton != null)
        _downButton.IsEnabled = enableDown;
    }

    protected override void OnInitialized(EventArgs e)
    {
      base.OnInitialized(e);
      // At startup, an unset Value is taken from Text. Otherwise Text is produced from Value.
      bool isDefaultValue = !Value.HasValue;
      SyncTextAndValueProperties(isDefaultValue, Text);
    }

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();
      // Template parts that are missing or of another type become null, and every use checks for
      // null.
      TextBox = GetTemplateChild(PART_TextBox) as TextBox;
      UpButton = GetTemplateChild(PART_UpButton) as ButtonBase;
      DownButton = GetTemplateChild(PART_DownButton) as ButtonBase;
      // Buttons are fetched only now, so their enabled state is set once they exist.
      EnableUpDownButtons();
    }

    protected override void OnGotFocus(RoutedEventArgs e)
    {
      base.OnGotFocus(e);

      // Focus landing on the control itself is forwarded to the inner box, with the text selected.
      if (TextBox == null || !TextBox.Focusable)
        return;

      TextBox.Focus();
      TextBox.SelectAll();
    }

    public decimal? DefaultValue
    {
      get { return GetValue(DefaultValueProperty) as decimal?; }
      set { SetValue(DefaultValueProperty, value); }
    }

    private static void OnDefaultValueChanged(
      DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
      var decimalTextBox = sender as DecimalTextBox;
      if (decimalTextBox == null) return;

      var oldValue = (decimal?)e.OldValue;
      var newValue = (decimal?)e.NewValue;

      decimalTextBox.OnDefaultValueChanged(oldValue, newValue);
    }

    public event RoutedPropertyChangedEventHandler<decimal?> DefaultValueChanged
    {
      add { AddHandler(DefaultValueChangedEvent, value); }
      remove { RemoveHandler(DefaultValueChangedEvent, value); }
    }

    protected virtual void OnDefaultValueChanged(decimal? oldDefaultValue, decimal? newDefaultValue)
    {
      // Before initialization, no sync happens here. OnInitialized performs the first sync.
      if (IsInitialized)
        SyncTextAndValueProperties(false, null);

      var e = new RoutedPropertyChangedEventArgs<decimal?>(oldDefaultValue, newDefaultValue)
      {
        RoutedEvent = DefaultValueChangedEvent
      };

      RaiseEvent(e);
    }

    public decimal? Value
    {
      get { return GetValue(ValueProperty) as decimal?; }
      set { SetValue(ValueProperty, value); }
    }

    private static void OnValueChanged(
      DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
      var decimalTextBox = sender as DecimalTextBox;
      if (decimalTextBox == null) return;

      var oldValue = (decimal?)e.OldValue;
      var newValue = (decimal?)e.NewValue;

      decimalTextBox.OnValueChanged(oldValue, newValue);
    }

    public event RoutedPropertyChangedEventHandler<decimal?> ValueChanged
    {
      add { AddHandler(ValueChangedEvent, value); }
      remove { RemoveHandler(ValueChangedEvent, value); }
    }

    protected virtual void OnValueChanged(decimal? oldValue, decimal? newValue)
    {
      // Remembered so that clearing the text without a DefaultValue restores the last real value.
      if (newValue.HasValue)
        _previousNonNullValue = newValue;

      if (IsInitialized)
        SyncTextAndValueProperties(false, null);

      EnableUpDownButtons();

      var e = new RoutedPropertyChangedEventArgs<decimal?>(oldValue, newValue)
      {
        RoutedEvent = ValueChangedEvent
      };

      RaiseEvent(e);
    }

    /// <summary>
    /// Out-of-range values throw from coercion instead of being clamped, so the SetValue call
    /// itself fails.
    /// </summary>
    private static object CoerceValue(DependencyObject element, object value)
    {
      var decimalValue = value as decimal?;
      var decimalTextBox = element as DecimalTextBox;

      if (decimalTextBox != null)
        decimalValue = decimalTextBox.IsValueInRange(decimalValue);

      return decimalValue;
    }

    public decimal? Minimum
    {
      get { return GetValue(MinimumProperty) as decimal?; }
      set { SetValue(MinimumProperty, value); }
    }

    private static void OnMinimumChanged(
      DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
      var decimalTextBox = sender as DecimalTextBox;
      if (decimalTextBox == null) return;

      var oldValue = e.OldValue as decimal?;
      var newValue = e.NewValue as decimal?;

      decimalTextBox.OnMinimumChanged(oldValue, newValue);
    }

    public event RoutedPropertyChangedEventHandler<decimal?> MinimumChanged
    {
      add { AddHandler(MinimumChangedEvent, value); }
      remove { RemoveHandler(MinimumChangedEvent, value); }
    }

    protected virtual void OnMinimumChanged(decimal? oldValue, decimal? newValue)
    {
      var e = new RoutedPropertyChangedEventArgs<decimal?>(oldValue, newValue)
      {
        RoutedEvent = MinimumChangedEvent
      };

      RaiseEvent(e);

      // The down button's state depends on the limit.
      if (IsInitialized)
        EnableUpDownButtons();
    }

    private static object CoerceMinimum(DependencyObject element, object value)
    {
      var decimalTextBox = element as DecimalTextBox;
      var min = value as decimal?;

      if (min.HasValue && decimalTextBox != null)
      {
        // Minimum must be strictly below Maximum, and equal limits are rejected. Setting Minimum
        // above the current Maximum throws, so raise Maximum first. Changing a limit does not
        // re-check the current Value.
        if (decimalTextBox.Maximum != null && (min.Value >= decimalTextBox.Maximum.Value))
          throw new ArgumentException("Minimum value must be less than Maximum value");
      }

      return min;
    }

    public decimal? Maximum
    {
      get { return GetValue(MaximumProperty) as decimal?; }
      set { SetValue(MaximumProperty, value); }
    }

    private static void OnMaximumChanged(
      DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
      var decimalTextBox = sender as DecimalTextBox;
      if (decimalTextBox == null) return;

      var oldValue = e.OldValue as decimal?;
      var newValue = e.NewValue as decimal?;

      decimalTextBox.OnMaximumChanged(oldValue, newValue);
    }

    public event RoutedPropertyChangedEventHandler<decimal?> MaximumChanged
    {
      add { AddHandler(MaximumChangedEvent, value); }
      remove { RemoveHandler(MaximumChangedEvent, value); }
    }

    protected virtual void OnMaximumChanged(decimal? oldValue, decimal? newValue)
    {
      var e = new RoutedPropertyChangedEventArgs<decimal?>(oldValue, newValue)
      {
        RoutedEvent = MaximumChangedEvent
      };

      RaiseEvent(e);

      // The up button's state depends on the limit.
      if (IsInitialized)
        EnableUpDownButtons();
    }

    private static object CoerceMaximum(DependencyObject element, object value)
    {
      var decimalTextBox = element as DecimalTextBox;
      var max = value as decimal?;

      if (max.HasValue && decimalTextBox != null)
      {
        // Mirror of the Minimum check. Lowering Maximum below the current Minimum throws, so lower
        // Minimum first.
        if (decimalTextBox.Minimum != null && (max.Value <= decimalTextBox.Minimum.Value))
          throw new ArgumentException("Maximum value must be greater than Minimum value");
      }

      return max;
    }

    public decimal Increment
    {
      get { return (decimal)GetValue(IncrementProperty); }
      set { SetValue(IncrementProperty, value); }
    }

    private static void OnIncrementChanged(
      DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
      var decimalTextBox = sender as DecimalTextBox;
      if (decimalTextBox == null) return;

      var oldValue = (decimal)e.OldValue;
      var newValue = (decimal)e.NewValue;

      decimalTextBox.OnIncrementChanged(oldValue, newValue);
    }

    public event RoutedPropertyChangedEventHandler<decimal> IncrementChanged
    {
      add { AddHandler(IncrementChangedEvent, value); }
      remove { RemoveHandler(IncrementChangedEvent, value); }
    }

    protected virtual void OnIncrementChanged(decimal oldValue, decimal newValue)
    {
      var e = new RoutedPropertyChangedEventArgs<decimal>(oldValue, newValue)
      {
        RoutedEvent = IncrementChangedEvent
      };

      RaiseEvent(e);

      // The enabled state depends on the step size, so it is recomputed after initialization.
      if (IsInitialized)
        EnableUpDownButtons();
    }

    private static object CoerceIncrement(DependencyObject element, object value)
    {
      var intVal = (decimal)value;
      // Zero or negative steps throw. The default step is 0.1.
      if (intVal <= 0)
        throw new ArgumentException("Increment value must be greater than 0");

      return intVal;
    }

    public string Text
    {
      get { return GetValue(TextProperty) as string; }
      set { SetValue(TextProperty, value); }
    }

    private static void OnTextChanged(
      DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
    {
      var decimalTextBox = dependencyObject as DecimalTextBox;
      if (decimalTextBox != null)
        decimalTextBox.OnTextChanged((string)e.OldValue, (string)e.NewValue);
    }

    protected virtual void OnTextChanged(string oldValue, string newValue)
    {
      // Only after initialization. Earlier changes are picked up by the single sync in
      // OnInitialized.
      if (IsInitialized)
        SyncTextAndValueProperties(true, Text);
    }

    private bool _isSyncingTextAndValueProperties;
    private bool _isFromTextBoxTextChanged;

    public int DecimalPlaces
    {
      get { return (int)GetValue(DecimalPlacesProperty); }
      set { SetValue(DecimalPlacesProperty, value); }
    }

    private static void OnDecimalPlacesChanged(
      DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
      var decimalTextBox = sender as DecimalTextBox;
      if (decimalTextBox == null) return;

      var oldValue = (int)e.OldValue;
      var newValue = (int)e.NewValue;

      decimalTextBox.OnDecimalPlacesChanged(oldValue, newValue);
    }

    public event RoutedPropertyChangedEventHandler<int> DecimalPlacesChanged
    {
      add { AddHandler(DecimalPlacesChangedEvent, value); }
      remove { RemoveHandler(DecimalPlacesChangedEvent, value); }
    }

    protected virtual void OnDecimalPlacesChanged(int oldValue, int newValue)
    {
      var e = new RoutedPropertyChangedEventArgs<int>(oldValue, newValue)
      {
        RoutedEvent = DecimalPlacesChangedEvent
      };

      RaiseEvent(e);

      // Reformats the text to the new number of places. The value itself is not rounded.
      SyncTextAndValueProperties(false, String.Empty);
    }

    private static object CoerceDecimalPlaces(DependencyObject element, object value)
    {
      // Negative place counts become 0 instead of throwing.
      int intVal = Math.Max(0, (int)value);
      return intVal;
    }

    public bool IsReadOnly
    {
      get { return (bool)GetValue(IsReadOnlyProperty); }
      set { SetValue(IsReadOnlyProperty, value); }
    }

    private static void OnReadOnlyChanged(
      DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
    {
      var decimalTextBox = dependencyObject as DecimalTextBox;
      if (decimalTextBox != null)
        decimalTextBox.OnReadOnlyChanged((bool)e.OldValue, (bool)e.NewValue);
    }

    protected virtual void OnReadOnlyChanged(bool oldValue, bool newValue)
    {
      EnableUpDownButtons();
    }

    public bool UpdateOnEndScroll
    {
      get { return (bool)GetValue(UpdateOnEndScrollProperty); }
      set { SetValue(UpdateOnEndScrollProperty, value); }
    }

    private static void OnUpdateOnEndScrollChanged(
      DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
    {
      var decimalTextBox = dependencyObject as DecimalTextBox;
      if (decimalTextBox != null)
        decimalTextBox.OnUpdateOnEndScrollChanged((bool)e.OldValue, (bool)e.NewValue);
    }

    protected virtual void OnUpdateOnEndScrollChanged(bool oldValue, bool newValue)
    {
    }

    public Visibility ArrowsVisibility
    {
      get { return (Visibility)GetValue(ArrowsVisibilityProperty); }
      set { SetValue(ArrowsVisibilityProperty, value); }
    }

    private static void OnArrowsVisibilityChanged(
      DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
    {
      var decimalTextBox = dependencyObject as DecimalTextBox;
      if (decimalTextBox != null)
        decimalTextBox.OnArrowsVisibilityChanged((Visibility)e.OldValue, (Visibility)e.NewValue);
    }

    protected virtual void OnArrowsVisibilityChanged(Visibility oldValue, Visibility newValue)
    {
    }

    public string LabelText
    {
      get { return GetValue(LabelTextProperty) as string; }
      set { SetValue(LabelTextProperty, value); }
    }

    private static void OnLabelTextChanged(
      DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
      var tbvs = sender as DecimalTextBox;
      if (tbvs == null) return;

      var oldValue = e.OldValue as string;
      var newValue = e.NewValue as string;

      tbvs.OnLabelTextChanged(oldValue, newValue);
    }

    public event RoutedPropertyChangedEventHandler<string> LabelTextChanged
    {
      add { AddHandler(LableTextChangedEvent, value); }
      remove { RemoveHandler(LableTextChangedEvent, value); }
    }

    protected virtual void OnLabelTextChanged(string oldValue, string newValue)
    {
      var e = new RoutedPropertyChangedEventArgs<string>(oldValue, newValue)
      {
        RoutedEvent = LableTextChangedEvent
      };

      RaiseEvent(e);
    }

    private static object CoerceLabelText(DependencyObject element, object value)
    {
      var strValue = value as string;

      // Null is stored as an empty string, so LabelText is never null.
      return strValue ?? "";
    }

    public Color LabelForegroundColor
    {
      get { return (Color)GetValue(LabelForegroundColorProperty); }
      set { SetValue(LabelForegroundColorProperty, value); }
    }

    private static void OnLabelForegroundColorChanged(
      DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
      var tbvs = sender as DecimalTextBox;
      if (tbvs == null) return;

      var oldValue = (Color)e.OldValue;
      var newValue = (Color)e.NewValue;

      tbvs.OnLabelForegroundColorChanged(oldValue, newValue);
    }

    public event RoutedPropertyChangedEventHandler<Color> LabelForegroundColorChanged
    {
      add { AddHandler(LableForegroundColorChangedEvent, value); }
      remove { RemoveHandler(LableForegroundColorChangedEvent, value); }
    }

    protected virtual void OnLabelForegroundColorChanged(Color oldValue, Color newValue)
    {
      var e = new RoutedPropertyChangedEventArgs<Color>(oldValue, newValue)
      {
        RoutedEvent = LableForegroundColorChangedEvent
      };

      RaiseEvent(e);
    }

    private static object CoerceLabelForegroundColor(DependencyObject element, object value)
    {
      var color = (Color)value;

      return color;
    }

    /// <summary>
    /// Invariant culture by default. Derived classes can set a different culture, which then drives
    /// both parsing and formatting.
    /// </summary>
    private CultureInfo _cultureInfo = CultureInfo.InvariantCulture;

    protected CultureInfo CultureInfo
    {
      get { return _cultureInfo; }
      set { _cultureInfo = value; }
    }

    private TextBox _textBox;

    private TextBox TextBox
    {
      get { return _textBox; }
      set
      {
        if (_textBox != null)
        {
          // The old part is detached, then emptied, before the new one is attached, so it stops
          // feeding Text.
          TextBox.LostFocus -= TextBoxLostFocus;
          TextBox.TextChanged -= TextBoxTextChanged;
          _textBox.Text = string.Empty;
        }

        _textBox = value;

        if (_textBox == null) return;

        // The new part starts with the current Text. Focusing it by keyboard selects everything,
        // so typing replaces the number.
        _textBox.Text = Text;
        _textBox.LostFocus += TextBoxLostFocus;
        _textBox.TextChanged += TextBoxTextChanged;
        _textBox.KeyDown += TextBoxKeyDown;
        _textBox.GotKeyboardFocus += (sender, e) => _textBox.SelectAll();
      }
    }

    private ButtonBase _upButton;

    private ButtonBase UpButton
    {
      get { return _upButton; }
      set
      {
        UnHookButtonBase(_upButton);

        _upButton = value;

        if (_upButton == null) return;

        HookButtonBase(_upButton);
      }
    }

    private ButtonBase _downButton;

    private ButtonBase DownButton
    {
      get { return _downButton; }
      set
      {
        UnHookButtonBase(_downButton);

        _downButton = value;

        if (_downButton == null) return;

        HookButtonBase(_downButton);
      }
    }

    private decimal? _previousNonNullValue;

    private void OnButtonClick(object sender, RoutedEventArgs e)
    {
      decimal? value = Value;
      // With no Value, clicks do nothing, matching the disabled buttons.
      if (!value.HasValue || sender == null) return;

      // In this mode clicks only accumulate into m_scroll_value and show it in the text. Value is
      // written once, on mouse-up. For example, Value 1 and Increment 0.1 with three clicks shows
      // 1.3, and Value becomes 1.3 only on release.
      if (UpdateOnEndScroll)
      {
        if (sender.Equals(UpButton))
          m_scroll_value += Increment;
        else if (sender.Equals(DownButton))
          m_scroll_value -= Increment;
        else return;
        
        // Clamped here because Value coercion throws rather than clamps. An unclamped total would
        // fail when it is applied on release.
        if (Maximum.HasValue && m_scroll_value > Maximum)
          m_scroll_value = Maximum;

        if (Minimum.HasValue && m_scroll_value < Minimum)
          m_scroll_value = Minimum;

        // The guard is raised so that setting Text does not parse the preview back into Value. The
        // previous flag is restored rather than cleared.
        bool origIsSyncingVal = _isSyncingTextAndValueProperties;
        _isSyncingTextAndValueProperties = true;

        Text = ConvertValueToString(m_scroll_value);
        if (_textBox != null)
          _textBox.Text = Text;

        _isSyncingTextAndValueProperties = origIsSyncingVal;
      }
      else
      {
        var newValue = Value.Value;
        if (sender.Equals(UpButton))
          newValue = newValue + Increment;
        else if (sender.Equals(DownButton))
          newValue = newValue - Increment;

        // Value coercion throws past a limit. EnableUpDownButtons disables a button before a step
        // could cross one.
        Value = newValue;
      }
    }

    private void UnHookButtonBase(ButtonBase button)
    {
      if (button == null) return;

      button.Click -= OnButtonClick;
      button.PreviewMouseLeftButtonDown -= OnPreviewMouseLeftButtonDown;
      button.PreviewMouseLeftButtonUp -= OnPreviewMouseLeftButtonUp;
    }

    private void HookButtonBase(ButtonBase button)
    {
      button.Click += OnButtonClick;
      button.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
      button.PreviewMouseLeftButtonUp += OnPreviewMouseLeftButtonUp;
    }

    private decimal? m_scroll_value;

    private void OnPreviewMouseLeftButtonDown(
      object sender, MouseButtonEventArgs mouseButtonEventArgs)
    {
      // Snapshot taken at press time. In UpdateOnEndScroll mode, clicks add to this copy instead
      // of to Value.
      m_scroll_value = Value;
    }

    private void OnPreviewMouseLeftButtonUp(
      object sender, MouseButtonEventArgs mouseButtonEventArgs)
    {
      // The accumulated preview is applied to Value on release, then the snapshot is cleared.
      if (UpdateOnEndScroll)
        Value = m_scroll_value;
      m_scroll_value = null;
    }

    private void TextBoxLostFocus(object sender, RoutedEventArgs e)
    {
      // Typed text reaches Value here, or on Return, because Text uses LostFocus as its update
      // trigger.
      CommitTextChange();
      //Select all the text again
      TextBox.SelectAll();
    }

    private void TextBoxKeyDown(object sender, KeyEventArgs e)
    {
      if (e.Key != Key.Return)
        return;

      bool success = CommitTextChange();
      // Return is marked handled only when the commit fails. On success it keeps routing to outer
      // handlers.
      e.Handled = !success;
    }

    private void TextBoxTextChanged(object sender, TextChangedEventArgs e)
    {
      try
      {
        // Marks the change as coming from typing, so the sync updates Value but does not rewrite
        // the box. The finally block resets the flag even if parsing throws.
        _isFromTextBoxTextChanged = true;
        Text = ((TextBox)sender).Text;
      }
      finally
      {
        _isFromTextBoxTextChanged = false;
      }
    }
  }
}
