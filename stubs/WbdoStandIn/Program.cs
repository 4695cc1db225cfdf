// Starts the stand-in on the folder given and waits for Enter.
using WbdoStandIn;

using var server = new WbdoStandInServer(args.Length > 0 ? args[0] : Directory.GetCurrentDirectory());
Console.WriteLine($"Wbdo:Url = {server.BaseUrl}");
Console.ReadLine();
