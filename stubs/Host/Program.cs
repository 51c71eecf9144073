// Stand-in for the phone host: runs the app in text mode. Commands come from standard input; see TextHost.Command.
using System;
using System.Threading;
using LanreRia.Host;

var host = new TextHost();
new Thread(() =>
{
    string line;
    while ((line = Console.ReadLine()) != null)
    {
        var command = line;
        host.Post(_ => host.Command(command), null);
    }
    host.Post(_ => host.Command("quit"), null);
}) { IsBackground = true }.Start();
host.Run(() => Console.Write(host.Render()));
