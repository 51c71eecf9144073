// Stand-ins for plugins not served here: XLabs (ExtendedLabel, ExtendedEditor, the chart), ImageCircle's CircleImage,
// Plugin.Share (prints what it would open), Xamarin.Insights (writes reports to standard error) and Refractored's PullToRefreshLayout.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace XLabs.Forms.Controls
{
    public class ExtendedLabel : Label
    {
        /// <summary>
        /// These are plain properties, not bindable ones as in XLabs, so a binding cannot set them.
        /// </summary>
        public bool IsUnderline { get; set; }
        public bool IsDropShadow { get; set; }
    }

    public class ExtendedEditor : Editor
    {
        public Font Font { get; set; }
    }
}

namespace XLabs.Forms.Charting.Controls
{
    public enum ChartType { Bar, Pie, NewBar }

    public class DataPoint
    {
        public Color Color { get; set; }
        public double Value { get; set; }
        public string Icon { get; set; }
    }

    public class DataPointCollection : Collection<DataPoint> { }

    public class Series
    {
        public ChartType Type { get; set; }
        public DataPointCollection Points { get; set; }
    }

    /// <summary>Draws nothing: it keeps its series.</summary>
    public class Chart : View
    {
        public IList<Series> Series { get; } = new List<Series>();
    }

}

namespace XLabs.Forms.Charting
{
    public class ChartNew : Controls.Chart
    {
        public void DrawChart() { }
    }
}

namespace ImageCircle.Forms.Plugin.Abstractions
{
    public class CircleImage : Image
    {
        public Color BorderColor { get; set; }
        public int BorderThickness { get; set; }
    }
}

namespace Plugin.Share.Abstractions
{
    public interface IShare
    {
        Task<bool> ShareLink(string url, string message = null, string title = null);
        Task<bool> OpenBrowser(string url);
    }
}

namespace Plugin.Share
{
    using Plugin.Share.Abstractions;

    public static class CrossShare
    {
        public static IShare Current { get; set; } = new ConsoleShare();

        class ConsoleShare : IShare
        {
            public Task<bool> ShareLink(string url, string message = null, string title = null)
            {
                Console.WriteLine($"[share] {title}: {url}");
                return Task.FromResult(true);
            }

            public Task<bool> OpenBrowser(string url)
            {
                Console.WriteLine($"[browser] {url}");
                return Task.FromResult(true);
            }
        }
    }
}

namespace Xamarin
{
    public static class Insights
    {
        public enum Severity { Warning, Error, Critical }

        public static void Report(Exception exception, Severity severity = Severity.Error) => Report(exception, null, severity);

        public static void Report(Exception exception, IDictionary<string, string> extraData, Severity severity = Severity.Error) =>
            Console.Error.WriteLine($"[insights {severity}] {string.Join(",", extraData ?? new Dictionary<string, string>())} {exception.GetType().Name}: {exception.Message}");
    }
}

namespace Refractored.XamForms.PullToRefresh
{
    public class PullToRefreshLayout : ContentView
    {
        /// <summary>
        /// RefreshCommand and IsRefreshing are plain properties here. The library declares them
        /// bindable, so a binding to them does nothing in this stub.
        /// </summary>
        public ICommand RefreshCommand { get; set; }
        public bool IsRefreshing { get; set; }
        public Color RefreshColor { get; set; }
    }
}
