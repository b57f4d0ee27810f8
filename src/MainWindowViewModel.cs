/*
 * Drives a window that matches an article list read from an XML file against the articles held by
 * an IEcoService endpoint and writes the differences back. The workflow is a chain. Connect loads
 * Kostenart, Kostenstelle and Kostenträger previews into an ArtikelInfoValidator. Open reads and
 * validates the file. Calculate fetches the server's articles and asks the validator for
 * ChangeItems. Commit sends each change. Four Status properties gate the commands, so a step
 * becomes available only after the step before it is OK and while nothing is Running. Every
 * service call goes through Execute, which draws channels from a lazily built ChannelFactory that
 * is dropped whenever the URL or either identity changes.
 */
using Eco.BusinessObjects;
using Eco.BusinessObjects.Business.Kostenart;
using Eco.BusinessObjects.Business.Kostenstelle;
using Eco.BusinessObjects.Business.Kostenträger;
using Eco.BusinessObjects.Common;
using Eco.BusinessObjects.Controlling.Finanzcontrolling.Artikel;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Xml;
using Artikelstammabgleich.Presentation;
using Artikelstammabgleich.Properties;
using Settings = Artikelstammabgleich.Properties.Settings;

namespace Artikelstammabgleich
{
    /// <summary>
    /// Raises PropertyChanged for its bindable state. Its caller assigns ShowDialog, and
    /// OnIdentitySettings uses it to open the identity dialog.
    /// </summary>
    internal sealed class MainWindowViewModel : INotifyPropertyChanged, IShowWindowDataContext
    {
        /// <summary>
        /// Connection settings read by GetChannelFactory. Their setters discard _channelFactory so
        /// the next call builds a factory with the new values.
        /// </summary>
        private string _serviceUrl;
        private string _spnIdentity;
        private string _upnIdentity;

        private Status _connectionStatus;
        /// <summary>
        /// Built by CollectObjects during Connect and used by Open and Calculate, which is why
        /// OpenCommand needs ConnectionStatus OK.
        /// </summary>
        private ArtikelInfoValidator _validator;
        /// <summary>
        /// Cached, already-opened factory. It is null until the ChannelFactory property first
        /// builds it, and null again after any connection setting changes.
        /// </summary>
        private ChannelFactory<IEcoService> _channelFactory;
        private Status _importStatus;
        private ICollection<ArtikelInfo> _artikelInfos;
        private ICollection<ErrorItem> _artikelInfosWithErrors;
        private IEnumerable<Error> _genericErrors;
        /// <summary>
        /// The same command instance is handed to every ErrorItem so each row can ask to remove
        /// itself.
        /// </summary>
        private readonly ICommand deleteCommand;
        private Status _calculateStatus;
        private IEnumerable<ChangeItem> _changeItems;
        private Status _commitStatus;
        /// <summary>
        /// Fraction of commit items processed, from 0 to 1, updated after each item whether it
        /// failed or not.
        /// </summary>
        private double _commitPercentage;
        private IEnumerable<CommitErrorItem> _commitErrorItems;
        private Func<object, bool?> _showDialog;

        /// <summary>
        /// Starts from the saved settings. Only when no URL was saved does it fall back to the
        /// installed client's configuration files.
        /// </summary>
        public MainWindowViewModel()
        {
            ServiceUrl = Settings.Default.ServiceUrl;
            SpnIdentity = Settings.Default.SpnIdentity;
            UpnIdentity = Settings.Default.UpnIdentity;
            if (string.IsNullOrEmpty(ServiceUrl))
            {
                OnImportConnectionDataFromEco(null);
            }
            // These three commands stay available in any state except while one of the four
            // operations is Running.
            IdentitySettingsCommand = new RelayCommand(OnIdentitySettings, _ => ConnectionStatus != Status.Running && ImportStatus != Status.Running && CalculateStatus != Status.Running && CommitStatus != Status.Running);
            ImportConnectionDataFromEcoCommand = new RelayCommand(OnImportConnectionDataFromEco, _ => ConnectionStatus != Status.Running && ImportStatus != Status.Running && CalculateStatus != Status.Running && CommitStatus != Status.Running);
            ConnectCommand = new RelayCommand(OnConnect, _ => ConnectionStatus != Status.Running && ImportStatus != Status.Running && CalculateStatus != Status.Running && CommitStatus != Status.Running);
            // Needs a successful connect because opening validates against _validator, which only
            // CollectObjects creates.
            OpenCommand = new RelayCommand(OnOpen, _ => ConnectionStatus is Status.OK && ImportStatus != Status.Running && CalculateStatus != Status.Running && CommitStatus != Status.Running);
            // Calculate needs a fully valid import (ImportStatus OK, so no remaining error rows),
            // and Commit needs a successful calculation.
            CalculateChangesCommand = new RelayCommand(OnCalculateChanges, _ => ImportStatus is Status.OK && CalculateStatus != Status.Running && CommitStatus != Status.Running);
            CommitCommand = new RelayCommand(OnCommit, _ => CalculateStatus is Status.OK && CommitStatus != Status.Running);
            // The parameter check keeps the delete button disabled for anything that is not an
            // ErrorItem row.
            deleteCommand = new RelayCommand(OnDeleteItem, i => i is ErrorItem);
            GenericDeleteCommand = new RelayCommand(OnGenericDelete);
        }

        public string ServiceUrl
        {
            get => _serviceUrl;
            set
            {
                // An ordinal equality check makes re-assigning the same value a no-op, so the
                // cached channel factory is not thrown away needlessly.
                if (string.Equals(_serviceUrl, value, StringComparison.Ordinal)) return;
                _serviceUrl = value;
                _channelFactory = null;
                OnPropertyChanged(nameof(ChannelFactory));
                OnPropertyChanged();
            }
        }

        public string SpnIdentity
        {
            get => _spnIdentity;
            set
            {
                if (string.Equals(_spnIdentity, value, StringComparison.Ordinal)) return;
                _spnIdentity = value;
                _channelFactory = null;
                OnPropertyChanged(nameof(ChannelFactory));
                OnPropertyChanged();
            }
        }
        public string UpnIdentity
        {
            get => _upnIdentity;
            set
            {
                if (string.Equals(_upnIdentity, value, StringComparison.Ordinal)) return;
                _upnIdentity = value;
                _channelFactory = null;
                OnPropertyChanged(nameof(ChannelFactory));
                OnPropertyChanged();
            }
        }

        public ICommand IdentitySettingsCommand { get; }

        /// <summary>
        /// The dialog result replaces both identities. Both are cleared first and at most one is
        /// set again, SPN taking priority, matching the order GetChannelFactory checks them in.
        /// </summary>
        private void OnIdentitySettings(object parameter)
        {
            IdentitySettings identitySettings = new IdentitySettings(SpnIdentity, UpnIdentity);
            if (ShowDialog(identitySettings) == true)
            {
                SpnIdentity = null;
                UpnIdentity = null;
                if (identitySettings.HasSpnIdentity)
                {
                    SpnIdentity = identitySettings.SpnIdentity;
                }
                else if (identitySettings.HasUpnIdentity)
                {
                    UpnIdentity = identitySettings.UpnIdentity;
                }
            }
        }

        public ICommand ImportConnectionDataFromEcoCommand { get; }

        /// <summary>
        /// Null or empty entries in the configuration files become null values here, so
        /// GetChannelFactory then falls back to a DNS identity.
        /// </summary>
        private void OnImportConnectionDataFromEco(object parameter)
        {
            GetConnectionDataFromEco(out var url, out var spn, out var upn);
            ServiceUrl = url;
            SpnIdentity = spn;
            UpnIdentity = upn;
        }

        public ICommand ConnectCommand { get; }

        /// <summary>
        /// Setting Running disables all commands through their CanExecute predicates until a final
        /// status is set.
        /// </summary>
        private async void OnConnect(object parameter)
        {
            ConnectionStatus = Status.Running;
            try
            {
                // The three preview downloads run on a worker thread so the window stays
                // responsive.
                await Task.Run(CollectObjects);
                ConnectionStatus = Status.OK;
            }
            catch (CommunicationException exception)
            {
                ConnectionStatus = Status.Error;
                MessageBox.Show("Die Verbindung zum eCo-Server konnte nicht hergestellt werden." + Environment.NewLine + exception.Message, "Fehler beim Herstellen der Verbindung", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            catch (TimeoutException)
            {
                ConnectionStatus = Status.Error;
                MessageBox.Show("Der eCo-Server antwortet nicht. Möglicherweise ist die angegebene Adresse falsch oder der Server nicht gestartet.", "Fehler beim Herstellen der Verbindung", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            catch (Exception exception)
            {
                ConnectionStatus = Status.Error;
                MessageBox.Show(exception.Message, "Fehler beim Herstellen der Verbindung", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            finally
            {
                // Runs on both success and the returns in the catch blocks, so command states are
                // re-evaluated in every outcome.
                CommandManager.InvalidateRequerySuggested();
            }

            // Reached only on success, since every catch returns. Only connection data that
            // actually worked is persisted.
            Settings.Default.ServiceUrl = ServiceUrl;
            Settings.Default.SpnIdentity = SpnIdentity;
            Settings.Default.UpnIdentity = UpnIdentity;
            Settings.Default.Save();
        }

        public Status ConnectionStatus
        {
            get => _connectionStatus;
            private set
            {
                if (_connectionStatus == value) return;
                _connectionStatus = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Each of the three lists comes from its own channel via Execute. OfType keeps only the
        /// preview DTO type, dropping any other objects the list contains.
        /// </summary>
        private void CollectObjects()
        {
            KostenartPreviewDto[] kostenarts = Execute(s => s.GetKostenartPreviewList(true)).Objects.OfType<KostenartPreviewDto>().ToArray();
            KostenstellePreviewDto[] kostenstelles = Execute(s => s.GetKostenstellePreviewList(true)).Objects.OfType<KostenstellePreviewDto>().ToArray();
            KostenträgerPreviewDto[] kostenträgers = Execute(s => s.GetKostenträgerPreviewList(true)).Objects.OfType<KostenträgerPreviewDto>().ToArray();

            _validator = new ArtikelInfoValidator(kostenarts, kostenstelles, kostenträgers);
        }

        /// <summary>
        /// Builds and opens the factory on first use. Later reads reuse it until a connection
        /// setting resets the field.
        /// </summary>
        private ChannelFactory<IEcoService> ChannelFactory
        {
            get
            {
                if (_channelFactory == null)
                {
                    _channelFactory = GetChannelFactory();
                    _channelFactory.Open();
                }
                return _channelFactory;
            }
        }

        /// <summary>
        /// The endpoint identity prefers SPN over UPN. With neither set, it uses the host name of
        /// ServiceUrl as a DNS identity. An invalid URL throws from the Uri constructor, which
        /// OnConnect reports as an error.
        /// </summary>
        private ChannelFactory<IEcoService> GetChannelFactory()
        {
            Uri uri = new Uri(ServiceUrl);

            EndpointIdentity endpointIdentity;
            if (!string.IsNullOrEmpty(SpnIdentity))
            {
                endpointIdentity = EndpointIdentity.CreateSpnIdentity(SpnIdentity);
            }
            else if (!string.IsNullOrEmpty(UpnIdentity))
            {
                endpointIdentity = EndpointIdentity.CreateUpnIdentity(UpnIdentity);
            }
            else
            {
                endpointIdentity = EndpointIdentity.CreateDnsIdentity(uri.DnsSafeHost);
            }

            EndpointAddress endpointAddress = new EndpointAddress(uri, endpointIdentity);

            // Transport security with Windows message credentials and a reliable session. Opening
            // may take 15 seconds and each send 1 minute 30 seconds before a TimeoutException.
            // Message size is limited only by int.MaxValue.
            return new ChannelFactory<IEcoService>(new WSHttpBinding(SecurityMode.TransportWithMessageCredential, reliableSessionEnabled: true)
            {
                MaxReceivedMessageSize = int.MaxValue,
                OpenTimeout = new TimeSpan(0, 0, 15),
                SendTimeout = new TimeSpan(0, 1, 30),
                Security = { Message = { ClientCredentialType = MessageCredentialType.Windows } }
            }, endpointAddress);
        }

        /// <summary>
        /// Uses a fresh channel per call. It closes the channel after success, or aborts it on any
        /// exception and rethrows the original so callers' catch blocks still see it.
        /// </summary>
        private void Execute(Action<IEcoService> action)
        {
            IEcoService channel = ChannelFactory.CreateChannel();
            try
            {
                action.Invoke(channel);
                ((ICommunicationObject)channel).Close();
            }
            catch
            {
                ((ICommunicationObject)channel).Abort();
                throw;
            }
        }

        /// <summary>
        /// Same channel handling as the void overload, but returns the call's result. The result is
        /// captured before Close so closing cannot lose it.
        /// </summary>
        private T Execute<T>(Func<IEcoService, T> action)
        {
            IEcoService channel = ChannelFactory.CreateChannel();
            try
            {
                T result = action.Invoke(channel);
                ((ICommunicationObject)channel).Close();
                return result;
            }
            catch
            {
                ((ICommunicationObject)channel).Abort();
                throw;
            }
        }

        /// <summary>
        /// ChangeActionsSummaryText depends on this status, so its notification is raised too.
        /// </summary>
        public Status ImportStatus
        {
            get => _importStatus;
            private set
            {
                if (_importStatus == value) return;
                _importStatus = value;
                OnPropertyChanged(nameof(ChangeActionsSummaryText));
                OnPropertyChanged();
            }
        }

        public ICommand OpenCommand { get; }

        /// <summary>
        /// Cancelling the file dialog leaves the previous import untouched. Only a chosen file
        /// resets the import and calculation state.
        /// </summary>
        private async void OnOpen(object obj)
        {
            OpenFileDialog dialog = new OpenFileDialog { Filter = "XML-Datei|*.xml" };
            if (dialog.ShowDialog() != true)
            {
                return;
            }

            // Clearing ArtikelInfos also clears ArtikelInfosWithErrors through
            // OnArtikelInfosChanged. Resetting CalculateStatus disables Commit until changes are
            // recalculated for the new file.
            ImportStatus = Status.Running;
            ArtikelInfos = null;
            ChangeItems = null;
            CalculateStatus = Status.NotStarted;

            try
            {
                // ReadFile assigns ArtikelInfos from the worker thread.
                await Task.Run(() => ReadFile(dialog));

                // GetArtikelInfoErrors is an iterator, so the task only returns it. The validator
                // actually runs when the collection below enumerates it.
                IEnumerable<(ArtikelInfo ArtikelInfo, IEnumerable<Error> Errors)> artikelInfoErrors =
                    await Task.Run(() => GetArtikelInfoErrors());

                // Only articles with errors become rows. An ObservableCollection lets single
                // removals update the list in the window.
                ArtikelInfosWithErrors =
                    new ObservableCollection<ErrorItem>(artikelInfoErrors.Select(e => new ErrorItem(e.ArtikelInfo, deleteCommand,
                        e.Errors)));
                // Genericerrors come before the status update so both reflect the same set of
                // rows.
                UpdateGenericErrors();
                UpdateImportStatus();
            }
            catch (Exception exception)
            {
                // Any failure while reading or validating is reported and marks the import as
                // Error, which keeps Calculate disabled.
                MessageBox.Show("Fehler beim Einlesen der Datei." + Environment.NewLine + exception.Message, "Fehler beim Einlesen der Datei", MessageBoxButton.OK, MessageBoxImage.Error);
                ImportStatus = Status.Error;
            }
        }

        /// <summary>
        /// Materialises the parsed articles into a List so RemoveItem can later take deleted rows
        /// out of the import set.
        /// </summary>
        private void ReadFile(OpenFileDialog fileDialog)
        {
            using (Stream stream = fileDialog.OpenFile())
            {
                XmlReader reader = new XmlReader(stream);

                ArtikelInfos = reader.GetArtikels().ToList();
            }
        }

        /// <summary>
        /// Yields only articles that have at least one error. ToArray runs the validator once per
        /// article and lets the errors be checked and kept without re-validating.
        /// </summary>
        private IEnumerable<(ArtikelInfo ArtikelInfo, IEnumerable<Error> Errors)> GetArtikelInfoErrors()
        {
            foreach (ArtikelInfo artikelInfo in ArtikelInfos)
            {
                Error[] errors = _validator.GetArtikelInfoErrors(artikelInfo).ToArray();
                if (errors.Any())
                {
                    yield return (artikelInfo, errors);
                }
            }
        }

        /// <summary>
        /// No articles means NotStarted. Any remaining error row means Error. Otherwise the import
        /// is OK, which unlocks Calculate.
        /// </summary>
        private void UpdateImportStatus()
        {
            if (ArtikelInfos == null)
            {
                ImportStatus = Status.NotStarted;
                return;
            }

            if (ArtikelInfosWithErrors.Any())
            {
                ImportStatus = Status.Error;
                OnPropertyChanged(nameof(ErrorCount));
                return;
            }

            ImportStatus = Status.OK;
            OnPropertyChanged(nameof(ErrorCount));
        }

        public ICollection<ArtikelInfo> ArtikelInfos
        {
            get => _artikelInfos;
            private set
            {
                // Equals on the collections is a reference check here, so assigning a different
                // list always notifies.
                if (Equals(_artikelInfos, value)) return;
                _artikelInfos = value;
                OnArtikelInfosChanged();
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// A null article set leaves nothing to report, so the error rows are cleared with it.
        /// </summary>
        private void OnArtikelInfosChanged()
        {
            if (ArtikelInfos == null)
            {
                ArtikelInfosWithErrors = null;
            }
        }

        public ICollection<ErrorItem> ArtikelInfosWithErrors
        {
            get => _artikelInfosWithErrors;
            private set
            {
                if (Equals(_artikelInfosWithErrors, value)) return;
                _artikelInfosWithErrors = value;
                OnPropertyChanged(nameof(ErrorCount));
                OnPropertyChanged();
            }
        }

        public IEnumerable<Error> GenericErrors
        {
            get => _genericErrors;
            private set
            {
                if (Equals(_genericErrors, value)) return;
                _genericErrors = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Collects every error code across all rows once, sorted ascending, as one Error per code.
        /// For example, rows with codes {3, 1} and {3} produce Errors 1 and 3.
        /// </summary>
        private void UpdateGenericErrors()
        {
            GenericErrors = ArtikelInfosWithErrors.SelectMany(i => i.Errors.Select(e => e.Code)).Distinct()
                .OrderBy(e => e).Select(e => new Error(e)).ToArray();
        }

        /// <summary>
        /// Reads 0 while no error list exists.
        /// </summary>
        public int ErrorCount => ArtikelInfosWithErrors?.Count ?? 0;

        /// <summary>
        /// The membership checks make a repeated or stale click on an already removed row do
        /// nothing.
        /// </summary>
        private void OnDeleteItem(object parameter)
        {
            if (parameter is ErrorItem errorItem
                && ArtikelInfos.Contains(errorItem.ArtikelInfo)
                && ArtikelInfosWithErrors.Contains(errorItem))
            {
                RemoveItem(errorItem);
                UpdateImportStatus();
                UpdateGenericErrors();
            }
        }

        public ICommand GenericDeleteCommand { get; }

        /// <summary>
        /// Removes every row carrying the given error code. For example, code 3 on rows A and B
        /// removes both, then status and generic errors are recomputed once. Non-int parameters are
        /// ignored.
        /// </summary>
        private void OnGenericDelete(object parameter)
        {
            if (parameter is int errorCode)
            {
                // ToArray snapshots the matches because RemoveItem changes ArtikelInfosWithErrors
                // during the loop.
                foreach (ErrorItem errorItem in
                         ArtikelInfosWithErrors.Where(i => i.Errors.Any(e => e.Code == errorCode)).ToArray())
                {
                    RemoveItem(errorItem);
                }

                UpdateImportStatus();
                UpdateGenericErrors();
            }
        }

        /// <summary>
        /// The article also leaves ArtikelInfos, so it takes no part in the later change
        /// calculation.
        /// </summary>
        private void RemoveItem(ErrorItem errorItem)
        {
            ArtikelInfos.Remove(errorItem.ArtikelInfo);
            ArtikelInfosWithErrors.Remove(errorItem);
        }

        public Status CalculateStatus
        {
            get => _calculateStatus;
            private set
            {
                if (_calculateStatus == value) return;
                _calculateStatus = value;
                OnPropertyChanged();
            }
        }

        public IEnumerable<ChangeItem> ChangeItems
        {
            get => _changeItems;
            private set
            {
                if (Equals(_changeItems, value)) return;
                _changeItems = value;
                OnPropertyChanged(nameof(ChangeActionsSummaryText));
                OnPropertyChanged();
            }
        }

        public ICommand CalculateChangesCommand { get; }

        /// <summary>
        /// Any failure while fetching or comparing sets Error, which keeps Commit disabled. The
        /// explicit requery refreshes command states after the await.
        /// </summary>
        private async void OnCalculateChanges(object parameter)
        {
            CalculateStatus = Status.Running;

            ArtikelstammListDto artikels;
            try
            {
                artikels = await Task.Run(() => Execute(s => s.GetArtikelList(null, null, null, true)));
                // ToArray evaluates the validator's comparison on the worker thread instead of
                // later when the summary or commit enumerates it.
                await Task.Run(() => ChangeItems = _validator.GetChangeItems(ArtikelInfos, artikels.Objects).ToArray());
            }
            catch
            {
                CalculateStatus = Status.Error;
                CommandManager.InvalidateRequerySuggested();
                return;
            }

            CalculateStatus = Status.OK;
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Empty until the import is valid. A prompt to calculate appears while no changes exist.
        /// Otherwise the text gives one count per change type.
        /// </summary>
        public string ChangeActionsSummaryText
        {
            get
            {
                if (ImportStatus != Status.OK)
                {
                    return string.Empty;
                }

                if (ChangeItems == null || !ChangeItems.Any())
                {
                    return "Klicken Sie auf \"Berechnen\", um die notwendigen Änderungen zu berechnen.";
                }

                // Groups by action in enum order and counts each group. For example, 2 Add and 1
                // Change items give "2 Artikel werden hinzugefügt, ein Artikel wird aktualisiert".
                Dictionary<ChangeType, int> dictionary =
                    ChangeItems.GroupBy(i => i.Action).OrderBy(g => g.Key).ToDictionary(g => g.Key, g => g.Count());

                return string.Join(", ", dictionary.Select(c => ChangeItemsToString(c.Key, c.Value)));
            }
        }

        /// <summary>
        /// Returns null for a zero count. The singular or plural subject is chosen from the count,
        /// and the verb from the action.
        /// </summary>
        internal static string ChangeItemsToString(ChangeType action, int count)
        {
            if (count == 0)
            {
                return null;
            }

            string subject = count == 1 ? "ein Artikel wird" : $"{count} Artikel werden";
            switch (action)
            {
                case ChangeType.Add:
                    return subject + " hinzugefügt";
                case ChangeType.Change:
                    return subject + " aktualisiert";
                case ChangeType.Remove:
                    return subject + " gelöscht";
                case ChangeType.RestoreAndChange:
                    return subject + " wiederhergestellt";
                default:
                    // The default branch covers None and any other action value, reporting those
                    // articles as already current.
                    return (count == 1 ? "Ein Artikel ist" : $"{count} Artikel sind") + " bereits auf dem aktuellen Stand";
            }
        }

        public Status CommitStatus
        {
            get => _commitStatus;
            private set
            {
                if (_commitStatus == value) return;
                _commitStatus = value;
                OnPropertyChanged();
            }
        }

        public ICommand CommitCommand { get; }

        public double CommitPercentage
        {
            get => _commitPercentage;
            private set
            {
                if (_commitPercentage == value) return;
                _commitPercentage = value;
                OnPropertyChanged();
            }
        }

        public IEnumerable<CommitErrorItem> CommitErrorItems
        {
            get => _commitErrorItems;
            private set
            {
                if (Equals(_commitErrorItems, value)) return;
                _commitErrorItems = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Sends changes one at a time. A failing item is recorded as a CommitErrorItem and the
        /// loop continues, so one bad article does not stop the rest.
        /// </summary>
        private async void OnCommit(object parameter)
        {
            CommitStatus = Status.Running;

            // Items with action None need no server call and are left out of both the loop and the
            // percentage.
            ChangeItem[] changeItems = ChangeItems.Where(i => i.Action != ChangeType.None).ToArray();
            int current = 0;

            List<CommitErrorItem> errorList = new List<CommitErrorItem>();
            foreach (ChangeItem item in changeItems)
            {
                try
                {
                    await Task.Run(() => Import(item));
                }
                catch (Exception e)
                {
                    errorList.Add(new CommitErrorItem(item, e));
                }

                current++;
                // For example, with 4 items the value is 0.5 after the second. With no items the
                // loop is skipped and the percentage keeps its old value.
                CommitPercentage = (double)current / changeItems.Length;
            }

            CommitErrorItems = errorList.ToArray();
            // Any recorded failure marks the whole commit as Error. The failures stay listed in
            // CommitErrorItems.
            CommitStatus = errorList.Any() ? Status.Error : Status.OK;
        }

        /// <summary>
        /// A soft-deleted server article is first restored by clearing DeletedAt and saving it.
        /// Then a null NewValue deletes the old article by Id, and otherwise NewValue is saved.
        /// </summary>
        private void Import(ChangeItem changeItem)
        {
            if (changeItem.OldValue?.DeletedAt != null)
            {
                changeItem.OldValue.DeletedAt = null;
                Execute(s => s.SaveArtikel(changeItem.OldValue));
            }

            if (changeItem.NewValue == null)
            {
                Execute(s => s.DeleteArtikel(changeItem.OldValue.Id));
            }
            else
            {
                Execute(s => s.SaveArtikel(changeItem.NewValue));
            }
        }

        /// <summary>
        /// Reads the installed client's configuration. The machine-wide config under Program Files
        /// supplies URL, SPN and UPN. A per-user config under AppData, in a folder named after the
        /// business-object assembly's version, may override only the URL.
        /// </summary>
        private static void GetConnectionDataFromEco(out string url, out string spnIdentity, out string upnIdentity)
        {
            Version assemblyVersion = typeof(KostenartDto).Assembly.GetName().Version;
            string configVersion = $"{assemblyVersion.Major}.{assemblyVersion.Minor}.0.0";
            string userConfigPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ELNERO_Systemhaus_GmbH\\eCo.exe_StrongName_zkv2ipwujfgtsh0oeicsra5jzmorvyap", configVersion, "user.config");
            string appConfigPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "eCo\\Client\\eCo.exe.config");

            string urlValue = null;
            string spnValue = null;
            string upnValue = null;

            ReadConfig(appConfigPath, n =>
            {
                urlValue = n("/configuration/userSettings/Eco.Client.Properties.Settings/setting[@name='URL']/value/text()");
                spnValue = n("/configuration/applicationSettings/Eco.Client.Properties.Settings/setting[@name='SpnIdentity']/value/text()");
                upnValue = n("/configuration/applicationSettings/Eco.Client.Properties.Settings/setting[@name='UpnIdentity']/value/text()");
            });
            // The user file is read second so that its URL, when present and non-empty, replaces
            // the one from the application file.
            ReadConfig(userConfigPath, n =>
            {
                string userUrlValue = n("/configuration/userSettings/Eco.Client.Properties.Settings/setting[@name='URL']/value/text()");
                if (userUrlValue != null)
                {
                    urlValue = userUrlValue;
                }
            });

            // A missing file is skipped and leaves the values as they are. The callback receives
            // an XPath lookup that returns null for a missing node or an empty value.
            void ReadConfig(string path, Action<Func<string, string>> action)
            {
                if (File.Exists(path))
                {
                    using (FileStream stream = File.OpenRead(path))
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.Load(stream);

                        action(xpath =>
                        {
                            XmlNode node = doc.SelectSingleNode(xpath);
                            return string.IsNullOrEmpty(node?.Value) ? null : node.Value;
                        });
                    }
                }
            }

            // Values not found in either file come back as null.
            url = urlValue;
            spnIdentity = spnValue;
            upnIdentity = upnValue;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the calling property's name, so setters can call this without
        /// arguments.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The getter is private. Outside code can only inject the dialog function, and
        /// OnIdentitySettings calls it with the settings object and acts only on a true result.
        /// </summary>
        public Func<object, bool?> ShowDialog
        {
            private get => _showDialog;
            set
            {
                if (Equals(_showDialog, value)) return;
                _showDialog = value;
                OnPropertyChanged();
            }
        }
    }
}
