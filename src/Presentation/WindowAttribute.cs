using System;

namespace Artikelstammabgleich.Presentation
{
    /// <summary>
    /// Names the window that MainWindow.ShowDialog creates for an object of the marked class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    internal sealed class WindowAttribute : Attribute
    {
        public WindowAttribute(Type windowType)
        {
            WindowType = windowType ?? throw new ArgumentNullException(nameof(windowType));
        }

        public Type WindowType { get; }
    }
}
