/*
 * Pairs an article record with the validation errors found for it and a command that removes it,
 * forming a read-only item for display. All three constructor arguments are required.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Artikelstammabgleich
{
    internal class ErrorItem
    {
        public ErrorItem(ArtikelInfo artikelInfo, ICommand deleteCommand, IEnumerable<Error> errors)
        {
            ArtikelInfo = artikelInfo ?? throw new ArgumentNullException(nameof(artikelInfo));
            DeleteCommand = deleteCommand ?? throw new ArgumentNullException(nameof(deleteCommand));
            Errors = errors ?? throw new ArgumentNullException(nameof(errors));
        }

        public ArtikelInfo ArtikelInfo { get; }

        public ICommand DeleteCommand { get; }

        public IEnumerable<Error> Errors { get; }

        /// <summary>
        /// Any() enumerates Errors on each read, so a lazy query passed in is run again every time.
        /// </summary>
        public bool HasErrors => Errors?.Any() ?? false;
    }
}
