/*
 * Turns a delegate and an optional predicate into a WPF command, whose CanExecuteChanged handlers
 * are passed on to CommandManager.RequerySuggested instead of being kept here.
 */
using System;
using System.Windows.Input;

namespace Artikelstammabgleich.Presentation
{
    /// <summary>
    /// ICommand made from delegates. CanExecuteChanged goes through CommandManager.RequerySuggested,
    /// so CommandManager.InvalidateRequerySuggested makes WPF ask CanExecute again.
    /// </summary>
    internal class RelayCommand : ICommand
    {
        private readonly Action<object> execute;
        private readonly Predicate<object> canExecute;

        public RelayCommand(Action<object> execute, Predicate<object> canExecute = null)
        {
            // A null action fails here, when the command is built, rather than at the first
            // Execute.
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public bool CanExecute(object parameter)
        {
            // With no predicate, CanExecute is true for any parameter.
            return canExecute?.Invoke(parameter) ?? true;
        }

        public void Execute(object parameter)
        {
            execute(parameter);
        }
    }
}
