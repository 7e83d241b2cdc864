/*
 * A view model for one product's license row, wrapping a LicenseStatus and exposing its icon,
 * title, serial number, type text, button visibilities and six button commands. Each command
 * handler first checks that a status exists and that the license is in the matching state, then
 * calls LicenseUtils. On success it either fetches a new status or patches LicenseType in place,
 * and then calls Redraw. Redraw re-raises change notifications for every derived property and asks
 * the grandparent to redo selection. The IsSelected setter forwards real changes to the parent
 * collection.
 */
using System;
using System.Drawing;
using Rhino.UI;
using System.Windows.Input;
using RhinoWindows.Input;
using Rhino.ViewModels;
using Rhino.PlugIns;

namespace LicenseOptions.ViewModels
{
    class License : NotificationObject
    {
        /// <summary>
        /// Shared by all instances: the first constructor call builds it from the plugin resource
        /// at 32x32, and ProductIcon returns it for any status without its own icon.
        /// </summary>
        private static Icon _defaultIcon;
        private LicenseStatus m_status;


        /// <summary>
        /// The parent must not be null, because Redraw and the IsSelected setter go through Parent,
        /// and Redraw also goes through Parent.Parent.
        /// </summary>
        public License(LicenseCollection parent, LicenseStatus status)
        {
            if (_defaultIcon == null)
            {
                _defaultIcon = new Icon(Properties.Resources.plugin, new Size(32, 32));
            }

            Parent = parent;
            m_status = status;

            // Each command calls the handler of the same name below, and each handler repeats its
            // own state check before doing anything.
            BuyLicenseClickedCommand = new DelegateCommand(BuyLicenseClicked, null);
            EnterLicenseClickedCommand = new DelegateCommand(EnterLicenseClicked, null);
            UseZooClickedCommand = new DelegateCommand(UseZooClicked, null);
            CheckOutClickedCommand = new DelegateCommand(CheckOutClicked, null);
            CheckInClickedCommand = new DelegateCommand(CheckInClicked, null);
            ConvertClickedCommand = new DelegateCommand(ConvertClicked, null);
        }


        /// <summary>
        /// Acts only for evaluation builds, the same condition that makes BuyLicenseVisibility
        /// "Visible".
        /// </summary>
        public void BuyLicenseClicked()
        {
            if (LicenseStatus == null)
                return;
            if (!IsEvaluation)
                return;
            LicenseUtils.ShowBuyLicenseUi(LicenseStatus.ProductId);
        }
        public void EnterLicenseClicked()
        {
            if (LicenseStatus == null)
                return;

            if (!IsEvaluation)
                return;

            // The true flag is the only difference from UseZooClicked, which passes false. A true
            // result means the license changed, so the status is fetched again rather than
            // guessed.
            bool changed = LicenseUtils.LicenseOptionsHandler(LicenseStatus.ProductId, LicenseStatus.LicenseTitle, true);
            if (changed)
            {
                var st = LicenseUtils.GetOneLicenseStatus(LicenseStatus.ProductId);
                // If the new fetch returns null, the old status is kept and nothing is redrawn, so
                // the row keeps showing its previous state.
                if (st != null)
                {
                    LicenseStatus = st;
                    Redraw();
                }
            }
        }
        public void UseZooClicked()
        {
            if (LicenseStatus == null)
                return;

            if (!IsEvaluation)
                return;

            // Same flow as EnterLicenseClicked, but with false as the third argument to the
            // handler.
            bool changed = LicenseUtils.LicenseOptionsHandler(LicenseStatus.ProductId, LicenseStatus.LicenseTitle, false);
            if (changed)
            {
                var st = LicenseUtils.GetOneLicenseStatus(LicenseStatus.ProductId);
                if (st != null)
                {
                    LicenseStatus = st;
                    Redraw();
                }
            }
        }

        public void CheckOutClicked()
        {
            if (LicenseStatus == null)
                return;

            // Checking out is offered only for a loaned-out network license, matching
            // CheckOutLicenseVisibility.
            if (!IsNetworkLoanedOut)
                return;

            bool rc = LicenseUtils.CheckOutLicense(LicenseStatus.ProductId);
            if (rc)
            {
                // After a checkout the status is fetched again, because the new state, such as the
                // CheckOutExpirationDate shown by LicenseType, comes from LicenseUtils.
                var st = LicenseUtils.GetOneLicenseStatus(LicenseStatus.ProductId);
                if (st != null)
                {
                    LicenseStatus = st;
                    Redraw();
                }
            }
        }
        public void CheckInClicked()
        {
            if (LicenseStatus == null)
                return;
            if (!IsNetworkCheckedOut)
                return;

            bool rc = LicenseUtils.CheckInLicense(LicenseStatus.ProductId);
            if (rc)
            {
                // Unlike checkout, a successful check-in does not fetch the status again. It sets
                // the type on the existing status object, which turns the row's type text into
                // "Zoo: License In Use".
                LicenseStatus.LicenseType = Rhino.PlugIns.LicenseType.NetworkLoanedOut;
                Redraw();
            }
        }
        public void ConvertClicked()
        {
            if (LicenseStatus == null)
                return;

            // A standalone license is converted directly and then marked NetworkLoanedOut on the
            // existing status object. A loaned-out license instead goes through the options
            // handler and a new fetch. Any other type falls through and nothing happens.
            if (IsStandalone)
            {
                bool rc = LicenseUtils.ConvertLicense(LicenseStatus.ProductId);
                if (rc)
                {
                    LicenseStatus.LicenseType = Rhino.PlugIns.LicenseType.NetworkLoanedOut;
                    Redraw();
                }
                return;
            }

            if (IsNetworkLoanedOut)
            {
                bool changed = LicenseUtils.LicenseOptionsHandler(LicenseStatus.ProductId, LicenseStatus.LicenseTitle, true);
                if (changed)
                {
                    var st = LicenseUtils.GetOneLicenseStatus(LicenseStatus.ProductId);
                    if (st != null)
                    {
                        LicenseStatus = st;
                        Redraw();
                    }
                }
            }
        }

        /// <summary>
        /// Every display property is computed from m_status, and the LicenseStatus setter raises
        /// nothing, so this must run after any status change for bound controls to refresh.
        /// </summary>
        protected void Redraw()
        {
            this.RaisePropertyChanged(() => this.ProductIcon);
            this.RaisePropertyChanged(() => this.LicenseTitle);
            this.RaisePropertyChanged(() => this.SerialNumber);
            this.RaisePropertyChanged(() => this.LicenseType);            
            this.RaisePropertyChanged(() => this.BuyLicenseVisibility);
            this.RaisePropertyChanged(() => this.EnterLicenseVisibility);
            this.RaisePropertyChanged(() => this.UseZooVisibility);
            this.RaisePropertyChanged(() => this.CheckOutLicenseVisibility);
            this.RaisePropertyChanged(() => this.CheckInLicenseVisibility);
            this.RaisePropertyChanged(() => this.ConvertLicenseVisibility);

            // Needs both Parent and Parent.Parent to be set, so that the outer view model
            // reprocesses the current selection after the row changes.
            Parent.Parent.ForceSelectionChanged();
        }

        # region Commands

        public ICommand BuyLicenseClickedCommand { get; private set; }
        public ICommand EnterLicenseClickedCommand { get; private set; }
        public ICommand UseZooClickedCommand { get; private set; }
        public ICommand CheckOutClickedCommand { get; private set; }
        public ICommand CheckInClickedCommand { get; private set; }
        public ICommand ConvertClickedCommand { get; private set; }

        #endregion Commands

        #region Strings

        /// <summary>
        /// Each label is looked up through Localization with this object and a fixed id, and is
        /// looked up again on every read.
        /// </summary>
        public string BuyLicenseString
        {
            get { return Localization.LocalizeString("Buy a License", this, 21); }
        }

        public string EnterALicenseString
        {
            get { return Localization.LocalizeString("Enter a License", this, 9); }
        }

        public string UseAZooString
        {
            get { return Localization.LocalizeString("Use a Zoo", this, 10); }
        }

        public string CheckOutString
        {
            get { return Localization.LocalizeString("Check Out", this, 11); }
        }

        public string CheckInString
        {
            get { return Localization.LocalizeString("Check In", this, 12); }
        }

        public string ConvertString
        {
            get { return Localization.LocalizeString("Convert", this, 13); }
        }

        #endregion Strings


        public LicenseCollection Parent { get; private set; }

        /// <summary>
        /// Assigning here raises no change notification. Callers follow an assignment with Redraw.
        /// </summary>
        public LicenseStatus LicenseStatus
        {
            get { return m_status; }
            set { m_status = value; }
        }

        public System.Drawing.Icon ProductIcon
        {
            get
            {
                // Falls back to the shared default icon when the status has none, which is also
                // the case IsPlugInLoaded treats as not loaded.
                if (m_status.ProductIcon != null)
                    return m_status.ProductIcon;

                return _defaultIcon;
            }
        }

        public string LicenseTitle
        {
            get { return m_status.LicenseTitle; }
        }

        public string SerialNumber
        {
            // The localized pattern supplies the surrounding text, and {0} is replaced with the
            // status's serial number.
            get { return String.Format(Rhino.UI.Localization.LocalizeString("Serial Number: {0}", 14), m_status.SerialNumber); }
        }

        public bool IsPlugInLoaded
        {
            get
            {
                // Not loaded if unavailable
                if (m_status.ProductIcon == null)
                    return false;

                // Load state is inferred only from whether the status carries an icon.
                return true;

            }
        }

        public bool IsEvaluation
        {
            // Evaluation is a build type, separate from LicenseType. Because of this, an
            // evaluation build hides the check-out, check-in and convert buttons whatever its
            // license type is.
            get { return m_status.BuildType == LicenseBuildType.Evaluation; }
        }

        public bool IsStandalone
        {
            get { return m_status.LicenseType == Rhino.PlugIns.LicenseType.Standalone; }
        }

        public bool IsNetworkLoanedOut
        {
            get { return m_status.LicenseType == Rhino.PlugIns.LicenseType.NetworkLoanedOut; }
        }
        public bool IsNetworkCheckedOut
        {
            get { return m_status.LicenseType == Rhino.PlugIns.LicenseType.NetworkCheckedOut; }
        }

        /// <summary>
        /// Evaluation license, you must Buy the plugin or Enter a License
        /// </summary>
        public string BuyLicenseVisibility
        {
            get {
                // Visibility values are returned as the text "Visible" or "Collapsed" for binding.
                // Unlike Enter and Zoo, Buy does not require the plugin to be loaded.
                if (!IsEvaluation)
                    return "Collapsed";
                return "Visible";
            }
        }

        public string EnterLicenseVisibility
        {
            get
            {
                // For example, an evaluation build whose status has no icon shows only the Buy
                // button.
                if (!IsEvaluation || !IsPlugInLoaded)
                    return "Collapsed";
                return "Visible";
            }
        }

        public string UseZooVisibility
        {
            get
            {
                if (!IsEvaluation || !IsPlugInLoaded)
                    return "Collapsed";
                return "Visible";
            }
        }

        /// <summary>
        /// Visibility for the button to check out a network license on loan
        /// </summary>
        public string CheckOutLicenseVisibility
        {
            get
            {
                // Shown only for a non-evaluation NetworkLoanedOut license, the same state that
                // CheckOutClicked accepts.
                if (!IsNetworkLoanedOut ||
                    IsEvaluation)
                    return "Collapsed";
                return "Visible";
            }
        }

        /// <summary>
        /// Visibility for the button to check in network checked out license
        /// </summary>
        public string CheckInLicenseVisibility
        {
            get
            {
                // Shown only for a non-evaluation NetworkCheckedOut license. A successful check-in
                // sets the type to NetworkLoanedOut, so after Redraw this button hides and the
                // check-out button appears.
                if (!IsNetworkCheckedOut ||
                    IsEvaluation)
                    return "Collapsed";
                return "Visible";
            }
        }

        /// <summary>
        /// Visibility for the button to convert standalone license to network
        /// </summary>
        public string ConvertLicenseVisibility
        {
            get
            {
                // Shown only for a standalone, non-evaluation license. A successful conversion
                // sets NetworkLoanedOut, so after Redraw this button is replaced by the check-out
                // button.
                if (!IsStandalone ||
                    IsEvaluation)
                    return "Collapsed";
                return "Visible";
            }
        }

        public string LicenseType
        {
            get {
                // Maps each license type to localized display text. Any type not listed here shows
                // as "Unknown license type".
                switch (m_status.LicenseType)
                {                    
                    case Rhino.PlugIns.LicenseType.Network:
                        return Localization.LocalizeString("Zoo: License Released", 15);
                    case Rhino.PlugIns.LicenseType.NetworkCheckedOut:
                        var d = m_status.CheckOutExpirationDate;
                        // A checked-out license with an expiration date shows that date in short
                        // format. Without a date it is described as checked out indefinitely.
                        if (d != null)
                            return String.Format(Localization.LocalizeString("Zoo: License Checked Out Until {0}", 16), d.Value.ToShortDateString());

                        return Localization.LocalizeString("Zoo: License Checked Out Indefinitely", 17);
                        
                    case Rhino.PlugIns.LicenseType.NetworkLoanedOut:
                        return Localization.LocalizeString("Zoo: License In Use", 18);

                    case Rhino.PlugIns.LicenseType.Standalone:
                        return Localization.LocalizeString("Standalone License", 19);
                    default:
                        return Localization.LocalizeString("Unknown license type", 20);

                } 
            }
        }

        #region Selection
        /// <summary>
        /// Backing field for IsSelected. Redraw does not touch it, so selection survives status
        /// refreshes.
        /// </summary>
        private bool m_is_selected;
        public bool IsSelected
        {
            get
            {
                return m_is_selected;
            }
            
            set
            {
                // SetProperty is used as the test, so the parent is told only when the value
                // actually differs. Setting the same value again does not call SetSelection.
                if (this.SetProperty(() => this.IsSelected, value, ref m_is_selected))
                    // Force the Parent to process a selection
                    this.Parent.SetSelection(this, this.IsSelected);
            }
        }
        
        #endregion Selection

    }
}
