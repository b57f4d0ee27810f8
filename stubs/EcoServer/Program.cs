// Stand-in for the server behind IEcoService: hosts EcoService at the https URL given on the
// command line, with the binding that Artikelstammabgleich uses.
using Eco.BusinessObjects;
using System;
using System.IO;
using System.ServiceModel;

namespace EcoServer
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.WriteLine("Aufruf: EcoServer.exe https://<Rechner>:<Port>/<Pfad>");
                return 1;
            }

            var service = new EcoService(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EcoServerData.xml"));
            using (var host = new ServiceHost(service, new Uri(args[0])))
            {
                host.AddServiceEndpoint(typeof(IEcoService), new WSHttpBinding(SecurityMode.TransportWithMessageCredential, reliableSessionEnabled: true)
                {
                    MaxReceivedMessageSize = int.MaxValue,
                    Security = { Message = { ClientCredentialType = MessageCredentialType.Windows } }
                }, string.Empty);
                host.Open();

                Console.WriteLine($"IEcoService läuft unter {args[0]}. Beenden mit der Eingabetaste.");
                Console.ReadLine();
            }

            return 0;
        }
    }
}
