/*
 * Represents one numbered validation error for an article record and fixes its German message text
 * when it is constructed. Codes 1 to 11 map to fixed messages. The constructor that takes an
 * ArtikelInfo inserts that record's KArtNr, KStNr or KTrNr into the messages that name one. The
 * code-only constructor gives the same wording without the number. Equality and hashing look only
 * at Code.
 */
namespace Artikelstammabgleich
{
    internal struct Error
    {
        /// <summary>
        /// Code is assigned before GetMessage runs because the switch reads Code. For example, code
        /// 6 with KStNr "100" gives the not-found message naming cost centre 100.
        /// </summary>
        public Error(int code, ArtikelInfo artikelInfo) : this()
        {
            Code = code;
            Message = GetMessage(artikelInfo);
        }

        public Error(int code) : this()
        {
            Code = code;
            Message = GetGenericMessage();
        }

        public int Code { get; }

        public string Message { get; }

        /// <summary>
        /// Only codes 2 to 4, 6, 7, 9 and 10 read a field of info. Codes 1, 5, 8 and 11 return
        /// fixed text, and any other code falls to the default text that shows the number.
        /// </summary>
        private string GetMessage(ArtikelInfo info)
        {
            switch (Code)
            {
                case 1:
                    return "Es ist keine Kostenart angegeben.";
                case 2:
                    return $"Die Kostenart {info.KArtNr} wurde nicht gefunden.";
                case 3:
                    return $"Die Kostenart {info.KArtNr} ist nicht für die Artikelplanung aktiviert.";
                case 4:
                    return $"Die Kostenart {info.KArtNr} wurde gelöscht.";
                case 5:
                    return "Es ist keine Kostenstelle angegeben.";
                case 6:
                    return $"Die Kostenstelle {info.KStNr} wurde nicht gefunden.";
                case 7:
                    return $"Die Kostenstelle {info.KStNr} wurde gelöscht.";
                case 8:
                    return "Es wurde ein Kostenträger angegeben, obwohl die Kostenart keine Kostenträgerrelevanz hat.";
                case 9:
                    return $"Der Kostenträger {info.KTrNr} wurde nicht gefunden.";
                case 10:
                    return $"Der Kostenträger {info.KTrNr} wurde gelöscht.";
                case 11:
                    return "Es wurde kein Kostenträger angegeben, obwohl die Kostenart einen Kostenträger erfordert.";
                default:
                    return $"Unbekannter Fehler ({Code})";
            }
        }

        /// <summary>
        /// Uses the same code table as GetMessage with the record numbers left out. An unknown code
        /// gives the default text without the number.
        /// </summary>
        private string GetGenericMessage()
        {
            switch (Code)
            {
                case 1:
                    return "Es ist keine Kostenart angegeben.";
                case 2:
                    return "Die Kostenart wurde nicht gefunden.";
                case 3:
                    return "Die Kostenart ist nicht für die Artikelplanung aktiviert.";
                case 4:
                    return "Die Kostenart wurde gelöscht.";
                case 5:
                    return "Es ist keine Kostenstelle angegeben.";
                case 6:
                    return "Die Kostenstelle wurde nicht gefunden.";
                case 7:
                    return "Die Kostenstelle wurde gelöscht.";
                case 8:
                    return "Es wurde ein Kostenträger angegeben, obwohl die Kostenart keine Kostenträgerrelevanz hat.";
                case 9:
                    return "Der Kostenträger wurde nicht gefunden.";
                case 10:
                    return "Der Kostenträger wurde gelöscht.";
                case 11:
                    return "Es wurde kein Kostenträger angegeben, obwohl die Kostenart einen Kostenträger erfordert.";
                default:
                    return "Unbekannter Fehler";
            }
        }

        /// <summary>
        /// Message is ignored, so a record-specific error and a generic error with the same code
        /// compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is Error other)
            {
                return Code == other.Code;
            }

            return false;
        }

        public override int GetHashCode()
        {
            // The hash is a fixed seed plus Code's hash, which matches Equals comparing Code
            // alone.
            var hashCode = -434485196;
            hashCode = hashCode + Code.GetHashCode();
            return hashCode;
        }
    }
}
