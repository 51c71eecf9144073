/*
 * Runs the app in the text host against the server stand-in, started in-process on a free port, and works it the way
 * a user of the host would: by the numbered lines of the printed screen.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using LanreRia.Host;
using LanreRia.Server;
using Microsoft.AspNetCore.Builder;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LanreRia.Tests
{
    public sealed class AppDriver : IDisposable
    {
        public readonly Backend Backend = new Backend();
        readonly WebApplication server;
        readonly string folder = Directory.CreateTempSubdirectory("lanreria").FullName;
        string PropertiesFile => Path.Combine(folder, "properties.json");
        public TextHost Host { get; private set; }
        public Shared.Pages.RootPage Root => (Shared.Pages.RootPage)((Xamarin.Forms.NavigationPage)Host.App.MainPage).RootPage;
        public string Screen { get; private set; }

        /// <summary>Starts the app with language stored as the user's earlier choice (none when null).</summary>
        public AppDriver(string language = "en-US")
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            server = Backend.Create(new[] { "--urls", url }, Backend);
            server.StartAsync().Wait();
            Services.Helpers.Constants.BaseUrl = url + "/";
            Android.Preferences.PreferenceManager.FilePath = Path.Combine(folder, "prefs.json");
            Environment.SetEnvironmentVariable("LANRERIA_PROPERTIES", PropertiesFile);
            Environment.SetEnvironmentVariable("LANRERIA_PHOTO", null);
            StoreLanguage(language);
            Start();
        }

        /// <summary>Stores the language the app finds at its next start, as a user's choice leaves it.</summary>
        public void StoreLanguage(string language) =>
            File.WriteAllText(PropertiesFile, language == null ? "{}" : $"{{\"language\":\"{language}\"}}");

        /// <summary>Starts the app, as the host does.</summary>
        public void Start()
        {
            var host = Host = new TextHost();
            new Thread(() => host.Run(() => { })) { IsBackground = true }.Start();
            host.Do(() => { });
            Render();
        }

        /// <summary>Quits the app; a later Start begins a new run with the same stored settings.</summary>
        public void Quit() => Host.Do(() => Host.Command("quit"));

        public string Render()
        {
            Host.Do(() => Screen = Host.Render());
            return Screen;
        }

        public string PhotoFile()
        {
            var path = Path.Combine(folder, "photo.png");
            // A PNG header with its size, 640 x 480.
            File.WriteAllBytes(path, new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, 2, 128, 0, 0, 1, 224, 8, 6, 0, 0, 0 });
            Environment.SetEnvironmentVariable("LANRERIA_PHOTO", path);
            return path;
        }

        /// <summary>The number of the first screen line that holds text (after skipping), or fails.</summary>
        public int Find(string text, int skip = 0)
        {
            var lines = Screen.Split('\n').Where(l => l.Contains(text) && Regex.IsMatch(l, @"\[\d+\]")).Skip(skip).ToList();
            Assert.True(lines.Count > 0, $"'{text}' is not on the screen:\n{Screen}");
            return int.Parse(Regex.Match(lines[0], @"\[(\d+)\]").Groups[1].Value);
        }

        /// <summary>Runs host commands in one step, the later ones before the app settles, and renders the screen they lead to.</summary>
        public string Do(params string[] commands)
        {
            Host.Do(() => { foreach (var command in commands) Host.Command(command); });
            return Render();
        }

        public string Tap(string text, int skip = 0) => Do("tap " + Find(text, skip));
        public string Type(string placeholder, string value) => Do($"type {Find(placeholder)} {value}");
        public string TapMap(string latLng) => Do($"tap {Find("map at")} {latLng}");

        /// <summary>What the host prints to the console (opened links, calls, errors that would stop the app) while the steps run.</summary>
        public string Printed(Action steps)
        {
            var console = Console.Out;
            var error = Console.Error;
            var printed = new StringWriter();
            Console.SetOut(printed);
            Console.SetError(printed);
            try { steps(); }
            finally { Console.SetOut(console); Console.SetError(error); }
            return printed.ToString();
        }

        /// <summary>Answers the alert on screen after checking its text.</summary>
        public string Answer(string expected, string answer = "ok")
        {
            Assert.True(Regex.IsMatch(Screen, @"(ALERT|CHOOSE) [^\n]*" + Regex.Escape(expected)), Screen);
            return Do(answer);
        }

        public string Choose(string option)
        {
            var line = Screen.Split('\n').First(l => l.Contains("CHOOSE"));
            return Do("choose " + Regex.Match(line, @"\[(\d+)\] " + Regex.Escape(option)).Groups[1].Value);
        }

        public void LogIn(string user = "alice@example.com", string password = "alice123")
        {
            Type("'Username'", user);
            Type("'Password'", password);
            Tap("SIGN IN");
        }

        /// <summary>Logs in and closes the first-use help question.</summary>
        public void LogInToMap(string user = "alice@example.com", string password = "alice123")
        {
            LogIn(user, password);
            if (Screen.Contains("Any other problem?"))
                Answer("Any other problem?", "cancel");
            Assert.True(Screen.Contains("tab: Alerts (shown)"), Screen);
        }

        public void Dispose()
        {
            Quit();
            server.StopAsync().Wait();
            Directory.Delete(folder, true);
        }
    }
}
