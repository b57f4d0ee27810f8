/*
 * Loads an article list XML document from a stream when constructed. It turns each Artikel element
 * under the Artikelliste root into an ArtikelInfo built from that element's attributes. Articles
 * without a Kostenstelle value are dropped. The query is lazy, so attributes are parsed while the
 * result is enumerated, and each enumeration parses them again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;

namespace Artikelstammabgleich
{
    internal class XmlReader
    {
        private readonly XmlDocument doc;

        public XmlReader(Stream stream)
        {
            doc = new XmlDocument();
            doc.Load(stream);
        }

        public IEnumerable<ArtikelInfo> GetArtikels()
        {
            return doc.SelectNodes("/Artikelliste/Artikel")
                .OfType<XmlNode>()
                .Select(GetArtikelInfo)
                .Where(i => !String.IsNullOrEmpty(i.KStNr));
        }

        private static ArtikelInfo GetArtikelInfo(XmlNode node)
        {
            string GetString(string attributeName)
            {
                // A missing attribute yields null rather than an empty string, and the name logic
                // below tests for that null.
                XmlAttribute attribute = node.Attributes[attributeName];
                if (attribute == null) return null;

                return attribute.Value;
            }

            string name = GetString("Bezeichnung");
            var extName = GetString("Zusatzbezeichnung");
            // For example, Bezeichnung "Kaffee " and Zusatzbezeichnung " groß" give "Kaffee groß".
            // A blank Zusatzbezeichnung leaves the name unchanged.
            if (!String.IsNullOrWhiteSpace(extName))
            {
                // If Bezeichnung is missing, Zusatzbezeichnung alone becomes the name.
                name = name == null ? extName.TrimStart() : name.TrimEnd() + " " + extName.TrimStart();
            }

            // An Artikeltyp of "ge" in any letter case marks the article as gebührenpflichtig.
            // Basispreis must be digits with an optional dot and no sign, spaces or thousands
            // separators, so "12.50" parses. A value of "-1" or a missing attribute throws during
            // enumeration, even for an article that the Kostenstelle filter would drop, because
            // Select runs before Where.
            return new ArtikelInfo()
            {
                Nummer = GetString("Artikelnummer"),
                Name = name,
                Gebührenpflichtig = String.Equals(GetString("Artikeltyp"), "ge", StringComparison.CurrentCultureIgnoreCase),
                KArtNr = GetString("Konto"),
                KStNr = GetString("Kostenstelle"),
                KTrNr = GetString("Kostentraeger"),
                Preis = decimal.Parse(GetString("Basispreis"), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture)
            };
        }
    }
}
