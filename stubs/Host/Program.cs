// The start of the app on this machine (on a phone: the launcher starting MainActivity): the
// stand-in phone with the app, its screen printed after each command read from standard input.
// Settings: IXDENOR_DATA (data folder), IXDENOR_PLATFORM, IXDENOR_CULTURE, IXDENOR_AR_APP,
// IXDENOR_CALVALIX_APP, and the server addresses IXDENOR_WEBSITE_URL and CALVALIX_API_URL.
using System;
using System.Threading;
using IxdeNor.Platform;
using Xamarin.Forms;

namespace IxdeNor.Host
{
    static class Program
    {
        static int Main()
        {
            var options = new PhoneOptions();
            if (Environment.GetEnvironmentVariable("IXDENOR_DATA") == null)
                options.DataFolder = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ixdenor");
            using var phone = Phone.Start(CreateApp, options);
            var quit = new ManualResetEventSlim();
            phone.QuitRequested += quit.Set;
            Console.WriteLine("Commands: tap N, type N TEXT, pick N INDEX, tab N, back, answer TEXT, url URI, quit (N: a number or a text on the screen).");
            Console.Write(phone.Screen());
            string line;
            while (!quit.IsSet && (line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                Console.Write(phone.Execute(line));
            }
            return 0;
        }

        static Application CreateApp()
        {
            return new App();
        }
    }
}
