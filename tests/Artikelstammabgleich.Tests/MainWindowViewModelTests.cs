/*
 * Drives MainWindowViewModel through its commands and properties, without a window or a server.
 * The tests cover connection data read from an installed client's config files or from the saved
 * settings, the identity dialog and its single choice, and removing faulty imported articles until
 * calculation may start. The dialog is played by a delegate set as ShowDialog. The import state is
 * put in place by reflection on the view model's members.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using Eco.BusinessObjects.Business.Kostenart;
using Xunit;

namespace Artikelstammabgleich.Tests
{
    /// <summary>
    /// Runs the view model's commands that need no window and no server. One class, so that the
    /// tests that change the process's folders run one after the other.
    /// </summary>
    public class MainWindowViewModelTests
    {
        [Fact]
        public void Connection_data_is_taken_from_the_installed_clients_config_files()
        {
            // A new temporary folder serves as both the config home and the current folder; the
            // finally block restores both and deletes it.
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            string oldConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            string oldDirectory = Environment.CurrentDirectory;
            try
            {
                // Under Mono on Linux the user config lies below XDG_CONFIG_HOME and the
                // application config, with no Program Files folder, below the current folder.
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
                Environment.CurrentDirectory = folder;
                Version version = typeof(KostenartDto).Assembly.GetName().Version;
                string userConfig = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ELNERO_Systemhaus_GmbH\\eCo.exe_StrongName_zkv2ipwujfgtsh0oeicsra5jzmorvyap", $"{version.Major}.{version.Minor}.0.0", "user.config");
                string appConfig = Path.GetFullPath(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "eCo\\Client\\eCo.exe.config"));
                // An early return still runs the finally block, and the test then passes without
                // asserting anything.
                if (!userConfig.StartsWith(folder) || !appConfig.StartsWith(folder))
                {
                    // Elsewhere the test would write over a real client's files.
                    return;
                }

                Directory.CreateDirectory(Path.GetDirectoryName(userConfig));
                // Both files give a URL, but only the application config gives the identity.
                File.WriteAllText(userConfig, "<configuration>" + Setting("userSettings", "URL", "https://user:8443/Eco") + "</configuration>");
                File.WriteAllText(appConfig, "<configuration>" + Setting("userSettings", "URL", "https://app:8443/Eco")
                    + Setting("applicationSettings", "UpnIdentity", "eco@example.org") + "</configuration>");

                var viewModel = new MainWindowViewModel();
                viewModel.ImportConnectionDataFromEcoCommand.Execute(null);

                // The user config's URL wins over the application config's one.
                Assert.Equal("https://user:8443/Eco", viewModel.ServiceUrl);
                Assert.Equal("eco@example.org", viewModel.UpnIdentity);
                // Neither file sets an SPN, and the view model leaves it null.
                Assert.Null(viewModel.SpnIdentity);
            }
            finally
            {
                Environment.CurrentDirectory = oldDirectory;
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldConfigHome);
                Directory.Delete(folder, true);
            }
        }

        private static string Setting(string section, string name, string value)
        {
            // Builds one setting in the given section, under the settings class name that the view
            // model looks for.
            return $"<{section}><Eco.Client.Properties.Settings><setting name=\"{name}\"><value>{value}</value></setting></Eco.Client.Properties.Settings></{section}>";
        }

        [Fact]
        public void The_saved_connection_data_is_read_back_at_start()
        {
            // Properties.Settings.Default is shared by the whole process, so the finally block's
            // Reload drops the values set here.
            var settings = Properties.Settings.Default;
            try
            {
                // As a connect leaves them, without saving them to the user's settings file.
                settings.ServiceUrl = "https://saved:8443/Eco";
                settings.UpnIdentity = "eco@example.org";

                // The constructor takes ServiceUrl and UpnIdentity from these settings.
                var viewModel = new MainWindowViewModel();

                Assert.Equal("https://saved:8443/Eco", viewModel.ServiceUrl);
                Assert.Equal("eco@example.org", viewModel.UpnIdentity);
            }
            finally
            {
                settings.Reload();
            }
        }

        [Fact]
        public void The_chosen_identity_is_handed_back_on_OK_only()
        {
            var viewModel = new MainWindowViewModel();
            IdentitySettings shown = null;
            bool? result = null;
            // ShowDialog gets the IdentitySettings object and returns the dialog result, so a
            // delegate can take the window's place.
            viewModel.ShowDialog = o =>
            {
                // As IdentitySettingsWindow: the OK button runs DefaultCommand, which closes the
                // dialog with true.
                shown = (IdentitySettings)o;
                // CloseDialog is set before DefaultCommand runs, so the result that the command
                // passes is captured.
                shown.CloseDialog = r => result = r;
                shown.HasSpnIdentity = true;
                shown.SpnIdentity = "HTTP/eco.example.org";
                shown.DefaultCommand.Execute(null);
                return result;
            };

            // On true, the chosen SPN is copied to the view model and the UPN is cleared, because
            // only one identity is kept.
            viewModel.IdentitySettingsCommand.Execute(null);

            Assert.Equal("HTTP/eco.example.org", viewModel.SpnIdentity);
            Assert.Null(viewModel.UpnIdentity);

            // Cancel: the dialog's choice is dropped.
            viewModel.ShowDialog = o =>
            {
                ((IdentitySettings)o).HasDnsIdentity = true;
                return false;
            };
            // A result of false leaves SpnIdentity as it was, even though the dialog switched to
            // DNS.
            viewModel.IdentitySettingsCommand.Execute(null);

            Assert.Equal("HTTP/eco.example.org", viewModel.SpnIdentity);
        }

        [Fact]
        public void Identity_settings_keep_exactly_one_choice()
        {
            // With neither an SPN nor a UPN given, DNS is chosen.
            var settings = new IdentitySettings(null, null);
            Assert.True(settings.HasDnsIdentity);

            // With both given, UPN is chosen.
            settings = new IdentitySettings("HTTP/eco", "eco@example.org");
            Assert.Equal(new[] { false, false, true }, new[] { settings.HasDnsIdentity, settings.HasSpnIdentity, settings.HasUpnIdentity });

            // Setting one choice to true clears the other two, so exactly one stays set.
            settings.HasSpnIdentity = true;
            Assert.Equal(new[] { false, true, false }, new[] { settings.HasDnsIdentity, settings.HasSpnIdentity, settings.HasUpnIdentity });

            settings.HasDnsIdentity = true;
            Assert.Equal(new[] { true, false, false }, new[] { settings.HasDnsIdentity, settings.HasSpnIdentity, settings.HasUpnIdentity });
        }

        [Fact]
        public void Removing_the_faulty_articles_makes_the_import_ready_for_calculation()
        {
            var viewModel = new MainWindowViewModel();
            var good = new ArtikelInfo { Nummer = "A1" };
            var a2 = new ArtikelInfo { Nummer = "A2" };
            var a3 = new ArtikelInfo { Nummer = "A3" };
            var a4 = new ArtikelInfo { Nummer = "A4" };

            // As OnOpen leaves them after reading a file: each faulty article with the view
            // model's delete command.
            var deleteCommand = (ICommand)typeof(MainWindowViewModel).GetField("deleteCommand", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(viewModel);
            // A2 has errors 1 and 5, A3 has error 2, and A4 has errors 2 and 9, so after A2 is
            // gone code 2 is shared by the two items that remain.
            var item2 = new ErrorItem(a2, deleteCommand, new[] { new Error(1, a2), new Error(5, a2) });
            var item3 = new ErrorItem(a3, deleteCommand, new[] { new Error(2, a3) });
            var item4 = new ErrorItem(a4, deleteCommand, new[] { new Error(2, a4), new Error(9, a4) });
            SetProperty(viewModel, nameof(viewModel.ArtikelInfos), new List<ArtikelInfo> { good, a2, a3, a4 });
            SetProperty(viewModel, nameof(viewModel.ArtikelInfosWithErrors), new ObservableCollection<ErrorItem> { item2, item3, item4 });

            // Deleting A2 through its own item's command leaves two faulty articles.
            item2.DeleteCommand.Execute(item2);

            // The import stays in Error while any error remains.
            Assert.Equal(Status.Error, viewModel.ImportStatus);
            Assert.Equal(2, viewModel.ErrorCount);
            // GenericErrors holds one entry per remaining code: A3's 2 and A4's 2 and 9 give 2 and
            // 9.
            Assert.Equal(new[] { 2, 9 }, viewModel.GenericErrors.Select(e => e.Code));
            // Calculation cannot start while the import is in error.
            Assert.False(viewModel.CalculateChangesCommand.CanExecute(null));

            // Code 2 removes every article that has error 2, here A3 and A4, and with A4 its error
            // 9 goes as well.
            viewModel.GenericDeleteCommand.Execute(2);

            Assert.Equal(Status.OK, viewModel.ImportStatus);
            // A2, A3 and A4 are gone from ArtikelInfos too, so only the good article remains.
            Assert.Equal(new[] { good }, viewModel.ArtikelInfos);
            Assert.Empty(viewModel.GenericErrors);
            // With ImportStatus OK, the calculate command can run.
            Assert.True(viewModel.CalculateChangesCommand.CanExecute(null));
        }

        private static void SetProperty(object target, string name, object value)
        {
            // Sets a public property by name through reflection.
            target.GetType().GetProperty(name).SetValue(target, value);
        }
    }
}
