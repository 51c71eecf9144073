/*
 * Turns a string into an image source: an absolute address whose scheme is not "file" loads from
 * the web, and any other string is read as a file path. Null gives null, and any other type
 * throws.
 */
using System;
using System.Globalization;
using LanreRia.Services.Helpers;
using Xamarin.Forms;

namespace LanreRia.Shared.CustomViews
{
    public class ImageSourceConverter : TypeConverter
    {
        public override bool CanConvertFrom(Type sourceType)
        {
            return sourceType == typeof (string);
        }

        public override Object ConvertFrom(CultureInfo culture, Object value)
        {
            if (value == null)
                return null;

            var s = value as string;
            if (s != null)
            {
                Uri uri;
                // A relative path such as "pic.png" fails TryCreate and goes to FromFile.
                if (Uri.TryCreate(s, UriKind.Absolute, out uri) && uri.Scheme != "file")
                    return ImageSource.FromUri(uri);
                return ImageSource.FromFile(s);
            }

            throw new InvalidOperationException(string.Format("Cannot convert \"{0}\" into {1}", value, typeof (ImageSource)));
        }
    }
}
