/*
 * Hosts a native RDK sub-node control inside a WinForms control, reached through a pointer that is
 * created once the window handle exists and deleted on Dispose. Until then, each property setter
 * only stores its value in a field, and OnHandleCreated pushes every stored value into the new
 * native control. After that, setters write through, and most getters read the native state back
 * into their fields. In design mode no native control is made and the paint overrides draw a
 * mock-up instead.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Rhino.Runtime.InteropWrappers;

namespace RhinoWindows.Forms.Controls.Render
{
	public class SubNodeControl : Control
	{
		/// <summary>
		/// Zero until OnHandleCreated runs outside design mode, and again after Dispose;
		/// PointerInitialized tests it.
		/// </summary>
		IntPtr m_pointer = IntPtr.Zero;
		/// <summary>
		/// Cached tri-state check value; null corresponds to the native value -1 (see
		/// SyncIsCheckedState).
		/// </summary>
		bool? m_is_checked = false;
		double m_amount = 1d;

		private bool PointerInitialized { get { return IntPtr.Zero != m_pointer; } }

		bool InDesignMode
		{
			get
			{
				Type currentType = this.GetType();
				// Reads the protected DesignMode property by reflection on the runtime type; if no
				// such property is found, the control counts as not in design mode.
				PropertyInfo info = currentType.GetProperty("DesignMode", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
				if (info == null) return false;
				return (bool)info.GetValue(this, null);
			}
		}

		protected override void Dispose (bool disposing)
		{
			base.Dispose(disposing);
			if (m_pointer != IntPtr.Zero)
			{
				UnsafeNativeMethods.CRhRdkSubNodeCtrl_Delete(m_pointer);
				// Clearing the pointer means the native control is deleted only once, and later
				// property calls stop reaching it.
				m_pointer = IntPtr.Zero;
			}
		}

		protected override void OnHandleCreated (EventArgs e)
		{
			base.OnHandleCreated (e);

			// In the designer no native control is created, so the pointer stays zero and every
			// setter only caches its value.
			if (InDesignMode)
				return;

			IntPtr hWnd = this.Handle;
			m_pointer = UnsafeNativeMethods.CRhRdkSubNodeCtrl_Create(hWnd);

			// Values cached before the handle existed are pushed in here, with a null slot name
			// sent as an empty string.
			UnsafeNativeMethods.CRhRdkSubNodeCtrl_SetChildSlotName(m_pointer, m_child_slot_name??string.Empty);

			UnsafeNativeMethods.CRhRdkSubNodeCtrl_SetCheckEnabled(m_pointer, m_check_box_enabled);
			UnsafeNativeMethods.CRhRdkSubNodeCtrl_ShowCheck(m_pointer, m_show_check_box);

			SyncIsCheckedState();

			UnsafeNativeMethods.CRhRdkSubNodeCtrl_ShowAmount(m_pointer, m_show_amount_edit_control);

			UnsafeNativeMethods.CRhRdkSubNodeCtrl_SetAmount(m_pointer, m_amount);
			UnsafeNativeMethods.CRhRdkSubNodeCtrl_SetAmountVaries(m_pointer, m_amount_value_varies);
			UnsafeNativeMethods.CRhRdkSubNodeCtrl_SetAmountEnabled(m_pointer, m_amount_value_enabled);

			var hFont = Font.ToHfont();
			UnsafeNativeMethods.CRhRdkSubNodeCtrl_SetControlFont(m_pointer, hFont);

			// Set background color to that of "ContentUI" which is the primary tab color 
			// in the RDK UI (e.g. material editor, environment editor, etc.).
			int argb = UnsafeNativeMethods.Rdk_ContentUiBackgroundColor();
			var color = Color.FromArgb(argb);
			// Setting BackColor also raises OnBackColorChanged, which now sees the pointer and
			// pushes the same colour to the native control.
			BackColor = color; // Set the parent WinForms control color too.
			UnsafeNativeMethods.CRhRdkSubNodeCtrl_SetBackgroundColor(m_pointer, argb);
		}

		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
			if (InDesignMode) // Designer support (hack!)
			{
				pevent.Graphics.FillRectangle(SystemBrushes.ControlDark, this.ClientRectangle);
				pevent.Graphics.DrawRectangle(SystemPens.ControlText, this.ClientRectangle);
				return;
			}

			base.OnPaintBackground(pevent);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if (InDesignMode) // Designer support (hack!)
			{
				var backgroundColor = this.BackColor;
				using (var brush = new SolidBrush(backgroundColor))
				{
					e.Graphics.FillRectangle(brush, this.ClientRectangle);
				}
				// One pixel is taken off the width and height so that the right and bottom border
				// lines fall inside the client area.
				var rect = new Rectangle(0, 0, this.ClientRectangle.Width - 1, this.ClientRectangle.Height - 1);
				e.Graphics.DrawRectangle(this.Enabled ? SystemPens.ControlText : SystemPens.GrayText, rect);

				// Mock-up layout for a 200x24 client area: the border is 199x23, the check box is
				// 19x19 at (2,2), and the amount box is 49 wide starting at x 148. The placeholder
				// text runs from x 23 to 148 when both boxes are shown.
				var checkBoxRect = new Rectangle(2, 2, rect.Height - 4, rect.Height - 4);
				if (this.ShowCheckBox)
					e.Graphics.DrawRectangle(this.CheckBoxEnabled ? SystemPens.ControlText : SystemPens.GrayText, checkBoxRect);

				int amountEditControlWidth = (int)(rect.Width * 0.25);
				var amountEditControlRect = new Rectangle(rect.Right - amountEditControlWidth - 2, checkBoxRect.Top, amountEditControlWidth, checkBoxRect.Height);
				if (this.ShowAmountEditControl)
					e.Graphics.DrawRectangle(this.CheckBoxEnabled ? SystemPens.ControlText : SystemPens.GrayText, amountEditControlRect);

				int placeholderControlLeft = this.ShowCheckBox ? checkBoxRect.Right + 2 : checkBoxRect.Left;
				int placeholderControlRight = this.ShowAmountEditControl ? amountEditControlRect.Left : amountEditControlRect.Right + 2;
				int placeholderControlWidth = Math.Max(0, placeholderControlRight - placeholderControlLeft);
				var placeholderControlRect = new Rectangle(placeholderControlLeft, checkBoxRect.Top, placeholderControlWidth, checkBoxRect.Height);
				TextRenderer.DrawText(e.Graphics, "(empty - click to assign)", this.Font, placeholderControlRect, this.Enabled ? SystemColors.ControlText : SystemColors.GrayText, backgroundColor, TextFormatFlags.EndEllipsis | TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
				return;
			}

			base.OnPaint(e);
		}

		protected override void OnSizeChanged (EventArgs e)
		{
			base.OnSizeChanged (e);

			if (InDesignMode)
				return;

			// The native control receives the new client size so it can lay itself out, and then
			// the control repaints.
			UnsafeNativeMethods.CRhRdkSubNodeCtrl_OnSizeChanged(m_pointer, this.ClientRectangle.Width, this.ClientRectangle.Height);
			this.Refresh ();
		}

		const int WM_CTLCOLORSTATIC = 0x0138;
		const int WM_GETFONT = 0x31;

		protected override void WndProc(ref Message m)
		{
			// handled stays true for messages this method doesn't answer, which then go to
			// base.WndProc. The two answered cases set it to false, so the base is skipped and
			// m.Result keeps the native reply.
			bool handled = true;

			if (PointerInitialized)
			{
				switch (m.Msg)
				{
				case WM_GETFONT: // http://msdn.microsoft.com/en-us/library/444d91w6(v=VS.85).aspx
					m.Result = UnsafeNativeMethods.CRhRdkSubNodeCtrl_GetControlFont(m_pointer);
					handled = false;
					break;

				case WM_CTLCOLORSTATIC: // http://msdn.microsoft.com/en-us/library/bb761691(v=VS.85).aspx
					// The current BackColor is pushed first so that the brush returned for static
					// children matches it.
					int background_color = this.BackColor.ToArgb();
					UnsafeNativeMethods.CRhRdkSubNodeCtrl_SetBackgroundColor(m_pointer, background_color);
					m.Result = UnsafeNativeMethods.CRhRdkSubNodeCtrl_GetBackgroundBrush(m_pointer);
					handled = false;
					break;
				}
			}

			if (handled)
			{
				base.WndProc(ref m);
			}
		}

		protected override void OnBackColorChanged(EventArgs e)
		{
			base.OnBackColorChanged(e);

			if (!PointerInitialized)
				return;

			int background_color = this.BackColor.ToArgb();
			UnsafeNativeMethods.CRhRdkSubNodeCtrl_SetBackgroundColor(m_pointer, background_color);

			if (this.Visible)
				this.Refresh();
		}

		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);

			if (!PointerInitialized)
				return;

			IntPtr hFont = this.Font.ToHfont();
			UnsafeNativeMethods.CRhRdkSubNodeCtrl_SetControlFont(m_pointer, hFont);

			if (this.Visible)
				this.Refresh();
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Guid ParentInstanceId
		{
			get
			{
				return PointerInitialized ? UnsafeNativeMethods.CRhRdkSubNodeCtrl_ParentInstanceId(m_pointer) : Guid.Empty;
			}
			set
			{
				if (PointerInitialized)
					UnsafeNativeMethods.CRhRdkSubNodeCtrl_SetParentInstanceId(m_pointer, value);
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Guid[] ParentInstanceList
		{
			set
			{
				if (!PointerInitialized)
					return;

				// A null list is passed on with a count of zero.
				int count = value == null ? 0 : value.Length;
				UnsafeNativeMethods.CRhRdkSubNodeCtrl_SetParentInstanceIdList(m_pointer, count, value);
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Varies
		{
			get
			{
				return UnsafeNativeMethods.CRhRdkSubNodeCtrl_Varies(m_pointer);
			}
		}

		string m_child_slot_name;
		public string ChildSlotName
		{
			get
			{
				if (PointerInitialized)
				{
					// The slot name is fetched from the native control through a StringHolder and
					// refreshes the cached field; without a pointer, the last value set is
					// returned.
					using (var sh = new StringHolder())
					{
						IntPtr pString = sh.NonConstPointer();
						UnsafeNativeMethods.CRhRdkSubNodeCtrl_ChildSlotName(m_pointer, pString);
						m_child_slot_name = sh.ToString();
					}
				}
				return m_child_slot_name;
			}
			set
			{
				m_child_slot_name = value;
				if (PointerInitialized)
					UnsafeNativeMethods.CRhRdkSubNodeCtrl_SetChildSlotName(m_pointer, m_child_slot_name??string.Empty);
			}
		}

		bool m_show_check_box;
		bool m_check_box_enabled;

		public bool ShowCheckBox
		{
			get
			{
				return m_show_check_box;
			}
			set
			{
				m_show_check_box = value;
				// Without a native control, the designer mock-up is repainted so the check box
				// outline appears or disappears.
				if (PointerInitialized)
					UnsafeNativeMethods.CRhRdkSubNodeCtrl_ShowCheck(m_pointer, m_show_check_box);
				else if (InDesignMode)
					this.Refresh();
			}
		}

		public bool CheckBoxEnabled
		{
			get
			{
				if (PointerInitialized)
					m_check_box_enabled = UnsafeNativeMethods.CRhRdkSubNodeCtrl_CheckEnabled(m_pointer);
				return m_check_box_enabled;
			}
			set
			{
				m_check_box_enabled = value;
				if (PointerInitialized)
					UnsafeNativeMethods.CRhRdkSubNodeCtrl_SetCheckEnabled(m_pointer, m_check_box_enabled);
			}
		}

		public bool? IsChecked
		{
			get
			{
				if (PointerInitialized)
				{
					// The native state is read as an int: negative becomes null, positive becomes
					// true, and zero becomes false.
					int is_checked = UnsafeNativeMethods.CRhRdkSubNodeCtrl_GetCheck(m_pointer);
					if (is_checked < 0)
						m_is_checked = null;
					else
						m_is_checked = is_checked > 0;
				}
				return m_is_checked;
			}
			set
			{
				m_is_checked = value;
				SyncIsCheckedState();
			}
		}

		void SyncIsCheckedState()
		{
			if (IntPtr.Zero == m_pointer)
			{
				return;
			}

			// Maps the cached value onto the native int: null gives -1, true gives 1, and false
			// gives 0.
			int val = (m_is_checked.HasValue ? ((m_is_checked.Value && m_is_checked.HasValue) ? 1 : 0) : -1);
			UnsafeNativeMethods.CRhRdkSubNodeCtrl_SetCheck(m_pointer, val);
		}

		bool m_show_amount_edit_control;

		public bool ShowAmountEditControl
		{
			get
			{
				return m_show_amount_edit_control;
			}
			set
			{
				m_show_amount_edit_control = value;
				if (PointerInitialized)
					UnsafeNativeMethods.CRhRdkSubNodeCtrl_ShowAmount(m_pointer, m_show_amount_edit_control);
				else if (InDesignMode)
					this.Refresh();
			}
		}

		public double AmountValue
		{
			get
			{
				// Reading refreshes the cache from the native control; before the handle exists,
				// the value is the last one set, or 1 by default.
				if (PointerInitialized)
					m_amount = UnsafeNativeMethods.CRhRdkSubNodeCtrl_GetAmount(m_pointer);
				return m_amount;
			}
			set
			{
				m_amount = value;
				if (PointerInitialized)
					UnsafeNativeMethods.CRhRdkSubNodeCtrl_SetAmount(m_pointer, m_amount);
			}
		}

		bool m_amount_value_varies;

		public bool AmountValueVaries
		{
			get
			{
				if (PointerInitialized)
					m_amount_value_varies = UnsafeNativeMethods.CRhRdkSubNodeCtrl_AmountVaries(m_pointer);
				return m_amount_value_varies;
			}
			set
			{
				m_amount_value_varies = value;
				if (PointerInitialized)
					UnsafeNativeMethods.CRhRdkSubNodeCtrl_SetAmountVaries(m_pointer, m_amount_value_varies);
			}
		}

		bool m_amount_value_enabled;

		public bool AmountValueEnabled
		{
			get
			{
				if (PointerInitialized)
					m_amount_value_enabled = UnsafeNativeMethods.CRhRdkSubNodeCtrl_AmountEnabled(m_pointer);
				return m_amount_value_enabled;
			}
			set
			{
				m_amount_value_enabled = value;
				if (PointerInitialized)
					UnsafeNativeMethods.CRhRdkSubNodeCtrl_SetAmountEnabled(m_pointer, m_amount_value_enabled);
			}
		}
	}
}
