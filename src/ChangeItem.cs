/*
 * Classifies one article change from a stored and a target ArtikelDto and renders German display
 * texts for it. The constructor fixes Action once, checking in order: no stored article means Add,
 * no target means Remove, a deleted stored article means RestoreAndChange, and differing compared
 * fields mean Change; otherwise Action keeps its default. Changes then lists one message per
 * differing field, only for Change and RestoreAndChange.
 */
using Eco.BusinessObjects.Controlling.Finanzcontrolling.Artikel;
using System;
using System.Collections.Generic;

namespace Artikelstammabgleich
{
    internal class ChangeItem
    {
        public ChangeItem(ArtikelDto oldValue, ArtikelDto newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;

            if (OldValue == null)
            {
                Action = ChangeType.Add;
            }
            else if (NewValue == null)
            {
                Action = ChangeType.Remove;
            }
            else if (OldValue.DeletedAt != null)
            {
                Action = ChangeType.RestoreAndChange;
            }
            else if (GetHasChanged())
            {
                Action = ChangeType.Change;
            }
        }

        public ArtikelDto OldValue { get; }

        public ArtikelDto NewValue { get; }

        public ChangeType Action { get; }

        public string ActionText
        {
            get
            {
                switch (Action)
                {
                    case ChangeType.Add:
                        return "wird neu angelegt";
                    case ChangeType.Change:
                        return "wird aktualisiert";
                    case ChangeType.Remove:
                        return "wird gelöscht";
                    case ChangeType.RestoreAndChange:
                        return "wird wiederhergestellt und aktualisiert";
                    default:
                        // Reached for any Action value other than the four listed.
                        return "wird nicht geändert";
                }
            }
        }

        /// <summary>
        /// Prefers the stored Nummer, falling back to the target's for additions.
        /// </summary>
        public string Identifier => OldValue != null ? OldValue.Nummer : NewValue.Nummer;

        private bool GetHasChanged()
        {
            if (OldValue == null || NewValue == null)
            {
                return true;
            }

            // Sub-objects are compared by Id only, and ModifiedAt, ModifiedBy, Nummer and
            // DeletedAt are ignored, so a new Kostenart name alone counts as no change.
            if (OldValue.Beschreibung == NewValue.Beschreibung &&
                OldValue.Gruppe == NewValue.Gruppe &&
                OldValue.Kostenart?.Id == NewValue.Kostenart?.Id &&
                OldValue.Kostenstelle?.Id == NewValue.Kostenstelle?.Id &&
                OldValue.Kostenträger?.Id == NewValue.Kostenträger?.Id &&
                OldValue.Name == NewValue.Name &&
                OldValue.Preis == NewValue.Preis
            )
            {
                return false;
            }

            return true;
        }

        public IEnumerable<string> Changes
        {
            get
            {
                // Both values are non-null in this branch, since Add and Remove are excluded; the
                // property is lazy and is re-evaluated on each enumeration.
                if (Action == ChangeType.Change || Action == ChangeType.RestoreAndChange)
                {
                    // The Beschreibung message omits both values, unlike the other fields.
                    if (OldValue.Beschreibung != NewValue.Beschreibung)
                    {
                        yield return "Die Beschreibung wird geändert.";
                    }

                    if (OldValue.Gruppe != NewValue.Gruppe)
                    {
                        yield return $"Die Gruppe wird von \"{OldValue.Gruppe}\" auf \"{NewValue.Gruppe}\" geändert.";
                    }

                    if (CheckChange("Die Kostenart", o => o.Kostenart, out var message))
                    {
                        yield return message;
                    }

                    if (CheckChange("Die Kostenstelle", o => o.Kostenstelle, out message))
                    {
                        yield return message;
                    }

                    if (CheckChange("Der Kostenträger", o => o.Kostenträger, out message))
                    {
                        yield return message;
                    }

                    if (OldValue.Name != NewValue.Name)
                    {
                        yield return $"Der Name wird von \"{OldValue.Name}\" auf \"{NewValue.Name}\" geändert.";
                    }

                    if (OldValue.Preis != NewValue.Preis)
                    {
                        // The c format uses the current culture's currency symbol and digits.
                        yield return string.Format("Der Preis wird von \"{0:c}\" auf \"{1:c}\" geändert.", OldValue.Preis, NewValue.Preis);
                    }
                }
            }
        }

        /// <summary>
        /// Compares sub-objects by Id, and null on both sides counts as equal. Example: stored
        /// Kostenart 4000 with no target Kostenart gives "Die Kostenart 4000 wird entfernt." and
        /// true.
        /// </summary>
        private bool CheckChange(string prefix, Func<ArtikelDto, Eco.BusinessObjects.Business.BusinessBaseObjectListDto> selector, out string message)
        {
            var oldSub = selector(OldValue);
            var newSub = selector(NewValue);

            if (oldSub?.Id == newSub?.Id)
            {
                message = null;
                return false;
            }

            if (oldSub == null)
            {
                message = $"{prefix} {newSub.Nummer} wird eingetragen.";
                return true;
            }

            if (newSub == null)
            {
                message = $"{prefix} {oldSub.Nummer} wird entfernt.";
                return true;
            }

            message = $"{prefix} wird von {oldSub.Nummer} auf {newSub.Nummer} geändert.";
            return true;
        }
    }
}
