/*
 * A dialog window that gives any data context implementing ICloseDialog a callback. The callback
 * sets the window's DialogResult and closes it, which lets the data context end the dialog itself.
 */
using System.Windows;

namespace Artikelstammabgleich
{
    public partial class IdentitySettingsWindow : Window
    {
        public IdentitySettingsWindow()
        {
            InitializeComponent();

            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if(e.NewValue is Presentation.ICloseDialog cd)
            {
                cd.CloseDialog = result =>
                {
                    DialogResult = result;
                    Close();
                };
            }
        }
    }
}
