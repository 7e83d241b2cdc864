/*
 * Observable list of License view items, built once from LicenseUtils.GetLicenseStatus and left
 * empty if that returns null, plus a separate list of selected licenses. SetSelection keeps that
 * list free of duplicates and tells the parent view model only when the list actually changes.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Rhino.PlugIns;

namespace LicenseOptions.ViewModels
{
  class LicenseCollection : ObservableCollection<License>
  {
    public LicenseCollection(LicenseOptionsViewModel parent)
    {
      Parent = parent;

      var status_array = LicenseUtils.GetLicenseStatus();
      if (null == status_array)
      {
        return;
      }

      foreach (var status in status_array)
      {
        Add(new License(this, status));
      }
    }

    readonly List<License> m_selected_licenses = new List<License>();

    public LicenseOptionsViewModel Parent { get; private set; }

    public List<License> SelectedLicenses { get { return m_selected_licenses; } }

    /// <summary>
    /// This is kind of hacky, but this is how we can add or remove a license that isn't already selected
    /// </summary>
    public void SetSelection(License license, bool isSelected)
    {
      // Example: selecting the same license twice adds it once and notifies once. Deselecting a
      // license that is not listed does nothing.
      if (isSelected && !m_selected_licenses.Contains(license))
      {
        m_selected_licenses.Add(license);
        Parent.OnSelectionChanged(m_selected_licenses);
        return;
      }

      if (!isSelected)
      {
        var index = m_selected_licenses.IndexOf(license);
        if (0 <= index)
        {
          m_selected_licenses.RemoveAt(index);
          Parent.OnSelectionChanged(m_selected_licenses);
        }
      }
    }
  }
}
