/*
 * Holds dialog state for picking one of three identity kinds, DNS, SPN or UPN, along with the SPN
 * and UPN text. The three Has flags act like radio buttons: setting one to true clears the other
 * two through its change hook, while setting one to false clears nothing. The Window attribute
 * ties this object to IdentitySettingsWindow, which supplies CloseDialog once the object becomes
 * its data context. DefaultCommand then closes the dialog with result true. Each property raises
 * PropertyChanged only when its value actually changes.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using Artikelstammabgleich.Presentation;

namespace Artikelstammabgleich
{
    [Window(typeof(IdentitySettingsWindow))]
    internal class IdentitySettings : INotifyPropertyChanged, ICloseDialog
    {
        public IdentitySettings(string spnIdentity, string upnIdentity)
        {
            DefaultCommand = new RelayCommand(OnDefault);

            SpnIdentity = spnIdentity;
            UpnIdentity = upnIdentity;

            // DNS is selected when both strings are null or empty, otherwise SPN or UPN as given.
            // If both strings are set, the UPN assignment clears SPN, leaving only UPN selected.
            HasDnsIdentity = string.IsNullOrEmpty(SpnIdentity) && string.IsNullOrEmpty(upnIdentity);
            HasSpnIdentity = !string.IsNullOrEmpty(SpnIdentity);
            HasUpnIdentity = !string.IsNullOrEmpty(UpnIdentity);
        }

        private bool hasDnsIdentity;
        public bool HasDnsIdentity
        {
            get => hasDnsIdentity;
            set
            {
                // This equality check ends the mutual clearing. When a hook sets a flag that is
                // already false, the setter returns at once instead of recursing.
                if (hasDnsIdentity == value) return;
                hasDnsIdentity = value;
                // The hook runs before this property's own notification, so listeners hear about
                // the cleared flags before the flag that was set.
                OnHasDnsIdentityChanged();
                OnPropertyChanged(nameof(HasDnsIdentity));
            }
        }

        /// <summary>
        /// Only a switch to true clears the others. Setting the selected flag to false leaves all
        /// three off.
        /// </summary>
        private void OnHasDnsIdentityChanged()
        {
            if (HasDnsIdentity)
            {
                HasSpnIdentity = false;
                HasUpnIdentity = false;
            }
        }

        private bool hasSpnIdentity;
        public bool HasSpnIdentity
        {
            get => hasSpnIdentity;
            set
            {
                if (hasSpnIdentity == value) return;
                hasSpnIdentity = value;
                OnHasSpnIdentityChanged();
                OnPropertyChanged(nameof(HasSpnIdentity));
            }
        }

        private void OnHasSpnIdentityChanged()
        {
            if (HasSpnIdentity)
            {
                HasDnsIdentity = false;
                HasUpnIdentity = false;
            }
        }

        private bool hasUpnIdentity;
        public bool HasUpnIdentity
        {
            get => hasUpnIdentity;
            set
            {
                if (hasUpnIdentity == value) return;
                hasUpnIdentity = value;
                OnHasUpnIdentityChanged();
                OnPropertyChanged(nameof(HasUpnIdentity));
            }
        }

        private void OnHasUpnIdentityChanged()
        {
            if (HasUpnIdentity)
            {
                HasDnsIdentity = false;
                HasSpnIdentity = false;
            }
        }

        private string spnIdentity;
        public string SpnIdentity
        {
            get => spnIdentity;
            set
            {
                if (string.Equals(spnIdentity, value, StringComparison.Ordinal)) return;
                spnIdentity = value;
                OnPropertyChanged(nameof(SpnIdentity));
            }
        }

        private string upnIdentity;
        public string UpnIdentity
        {
            get => upnIdentity;
            set
            {
                if (string.Equals(upnIdentity, value, StringComparison.Ordinal)) return;
                upnIdentity = value;
                OnPropertyChanged(nameof(UpnIdentity));
            }
        }

        public ICommand DefaultCommand { get; }

        /// <summary>
        /// The parameter is ignored. The window must have assigned CloseDialog before this command
        /// runs, because it is invoked directly.
        /// </summary>
        private void OnDefault(object parameter)
        {
            CloseDialog(true);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private Action<bool?> closeDialog;
        /// <summary>
        /// The getter is private, so only this class can invoke the callback, while the hosting
        /// window assigns it.
        /// </summary>
        public Action<bool?> CloseDialog
        {
            private get => closeDialog;
            set
            {
                if (object.Equals(closeDialog, value)) return;
                closeDialog = value;
                OnPropertyChanged(nameof(CloseDialog));
            }
        }
    }
}
