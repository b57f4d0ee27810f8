using System;

namespace Artikelstammabgleich.Presentation
{
    /// <summary>
    /// A dialog's view model; the hosting window sets the action that closes it with a result.
    /// </summary>
    internal interface ICloseDialog
    {
        Action<bool?> CloseDialog { set; }
    }
}
