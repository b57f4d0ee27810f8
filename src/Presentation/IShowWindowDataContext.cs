using System;

namespace Artikelstammabgleich.Presentation
{
    /// <summary>
    /// A window's view model; the window sets the function that shows a dialog for an object.
    /// </summary>
    internal interface IShowWindowDataContext
    {
        Func<object, bool?> ShowDialog { set; }
    }
}
