// Stand-in for the Android API the pages call (not available here): shared preferences kept in a JSON file so a login lasts
// between runs, Application.Context, a Bitmap that keeps its encoded bytes, the Gms MapFragment and Forms.Context.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Android.Content
{
    public class Context { }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        void Apply();
    }

    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);
        bool GetBoolean(string key, bool defValue);
        ISharedPreferencesEditor Edit();
    }
}

namespace Android.App
{
    public static class Application
    {
        public static Android.Content.Context Context { get; } = new Android.Content.Context();
    }
}

namespace Android.Preferences
{
    using Android.Content;

    public static class PreferenceManager
    {
        /// <summary>The file that holds the preferences; LANRERIA_PREFS overrides it.</summary>
        public static string FilePath = Environment.GetEnvironmentVariable("LANRERIA_PREFS")
            ?? Path.Combine(Path.GetTempPath(), "lanreria-prefs.json");

        /// <summary>
        /// Each call builds a new instance that reads the file when it is built, so two instances
        /// do not see each other's changes until Apply. Android hands back one shared in-memory
        /// object instead.
        /// </summary>
        public static ISharedPreferences GetDefaultSharedPreferences(Context context) => new FilePreferences();

        class FilePreferences : ISharedPreferences, ISharedPreferencesEditor
        {
            readonly Dictionary<string, string> values = File.Exists(FilePath)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                : new Dictionary<string, string>();

            public string GetString(string key, string defValue) => values.TryGetValue(key, out var v) ? v : defValue;
            public bool GetBoolean(string key, bool defValue) => values.TryGetValue(key, out var v) ? bool.Parse(v) : defValue;
            public ISharedPreferencesEditor Edit() => this;
            public ISharedPreferencesEditor PutString(string key, string value) { values[key] = value; return this; }
            public ISharedPreferencesEditor PutBoolean(string key, bool value) { values[key] = value.ToString(); return this; }
            /// <summary>
            /// This writes the whole file at once. Android's Apply updates memory at once and
            /// writes to disk in the background.
            /// </summary>
            public void Apply() => File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
        }
    }
}

namespace Android.Graphics
{
    /// <summary>Keeps the encoded image bytes; scaling only records the new size, as no renderer is here.</summary>
    public class Bitmap
    {
        public enum CompressFormat { Png, Jpeg }
        byte[] data;
        public int Width { get; private set; }
        public int Height { get; private set; }

        internal static Bitmap FromBytes(byte[] bytes)
        {
            // Any byte array gives a Bitmap here, 1 x 1 unless it is a PNG. Android's
            // BitmapFactory returns null for data it cannot decode.
            var bm = new Bitmap { data = bytes, Width = 1, Height = 1 };
            // A PNG header holds the size at bytes 16-23.
            if (bytes.Length > 24 && bytes[1] == 'P' && bytes[2] == 'N' && bytes[3] == 'G')
            {
                bm.Width = bytes[16] << 24 | bytes[17] << 16 | bytes[18] << 8 | bytes[19];
                bm.Height = bytes[20] << 24 | bytes[21] << 16 | bytes[22] << 8 | bytes[23];
            }
            return bm;
        }

        public static Bitmap CreateScaledBitmap(Bitmap src, int width, int height, bool filter) =>
            new Bitmap { data = src.data, Width = width, Height = height };

        /// <summary>
        /// The stored bytes are written unchanged, so format, quality and any earlier scaling have
        /// no effect, unlike Android, which re-encodes the pixels.
        /// </summary>
        public bool Compress(CompressFormat format, int quality, Stream stream) { stream.Write(data, 0, data.Length); return true; }
        public void LockPixels() { }
        public void UnlockPixels() { }
    }

    public static class BitmapFactory
    {
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length) => Bitmap.FromBytes(data[offset..(offset + length)]);
    }
}

namespace Android.Gms.Maps
{
    public class MapFragment { }
}

namespace Android.Gms.Maps.Model
{
    public class LatLng { }
}

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static Android.Content.Context Context => Android.App.Application.Context;
    }
}

namespace Xamarin.Forms.Platform.Android
{
    using System.Threading;
    using System.Threading.Tasks;
    using global::Android.Content;
    using global::Android.Graphics;

    /// <summary>Reads a stream image source into a Bitmap.</summary>
    public class StreamImagesourceHandler
    {
        public async Task<Bitmap> LoadImageAsync(ImageSource imagesource, Context context, CancellationToken cancelationToken = default)
        {
            if (imagesource is StreamImageSource source)
            {
                using (var stream = await source.Stream(cancelationToken))
                using (var memory = new MemoryStream())
                {
                    await stream.CopyToAsync(memory);
                    return BitmapFactory.DecodeByteArray(memory.ToArray(), 0, (int)memory.Length);
                }
            }
            return null;
        }
    }
}
