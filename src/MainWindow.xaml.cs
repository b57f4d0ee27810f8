/*
 * The main window lets its data context open dialogs without knowing any window classes. A data
 * context implementing IShowWindowDataContext receives ShowDialog, whether it was set in XAML or
 * later. ShowDialog creates the window type named by the argument's Window attribute, binds the
 * argument as that window's data context and shows it modally.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Artikelstammabgleich
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            // The check runs after InitializeComponent because a data context set in XAML already
            // exists by then. Its change event fired before the handler below was attached.
            InitializeComponent();

            if(DataContext is Presentation.IShowWindowDataContext sw)
            {
                SetShowDialog(sw);
            }

            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if(e.NewValue is Presentation.IShowWindowDataContext sw)
            {
                SetShowDialog(sw);
            }
        }

        private void SetShowDialog(Presentation.IShowWindowDataContext context)
        {
            context.ShowDialog = ShowDialog;
        }

        private bool? ShowDialog(object obj)
        {
            var type = obj.GetType();
            // The argument's type must carry a WindowAttribute whose WindowType is a Window with a
            // parameterless constructor. For IdentitySettings this creates an
            // IdentitySettingsWindow, whose DataContextChanged handler then wires CloseDialog.
            Window w = (Window)Activator.CreateInstance(type.GetCustomAttribute<Presentation.WindowAttribute>().WindowType);
            w.DataContext = obj;

            return w.ShowDialog();
        }
    }
}
