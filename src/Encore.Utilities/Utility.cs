using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Text;

namespace Encore.Utilities
{
    /// <summary>
    /// Helpers shared by the business layer: images, therapy days, SQL date ranges, enum and
    /// exception text, GUID parsing, CSV quoting.
    /// </summary>
    public static class Utility
    {
        private static readonly DateTime smallDateTimeMin = new DateTime(1900, 1, 1);
        private static readonly DateTime smallDateTimeMax = new DateTime(2079, 6, 6, 23, 59, 0);

        /// <summary>
        /// The image resized to width by height pixels, as PNG bytes.
        /// </summary>
        public static byte[] GetThumbnail(int width, int height, byte[] image)
        {
            using (Image source = Image.FromStream(new MemoryStream(image)))
            using (Bitmap thumbnail = new Bitmap(width, height))
            {
                using (Graphics graphics = Graphics.FromImage(thumbnail))
                {
                    graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    graphics.DrawImage(source, 0, 0, width, height);
                }
                return ToPng(thumbnail);
            }
        }

        /// <summary>
        /// The image scaled to fit width by height pixels with its proportions kept, centred on a
        /// canvas of that size filled with the background colour, as PNG bytes.
        /// </summary>
        public static byte[] GetThumbnail(int width, int height, byte[] image, Color backgroundColor)
        {
            using (Image source = Image.FromStream(new MemoryStream(image)))
            using (Bitmap thumbnail = new Bitmap(width, height))
            {
                double scale = Math.Min((double)width / source.Width, (double)height / source.Height);
                int scaledWidth = Math.Max(1, (int)Math.Round(source.Width * scale));
                int scaledHeight = Math.Max(1, (int)Math.Round(source.Height * scale));
                using (Graphics graphics = Graphics.FromImage(thumbnail))
                {
                    graphics.Clear(backgroundColor);
                    graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    graphics.DrawImage(source, (width - scaledWidth) / 2, (height - scaledHeight) / 2, scaledWidth, scaledHeight);
                }
                return ToPng(thumbnail);
            }
        }

        /// <summary>
        /// The therapy day a local time belongs to, for therapy days that start at the given hour:
        /// a time before that hour belongs to the day before.
        /// </summary>
        public static DateTime GetTherapyDay(int startOfDayHour, DateTime localTime)
        {
            return localTime.AddHours(-startOfDayHour).Date;
        }

        /// <summary>True when the date fits SQL Server's smalldatetime range.</summary>
        public static bool IsSqlSmallDateTime(DateTime date)
        {
            return date >= smallDateTimeMin && date <= smallDateTimeMax;
        }

        /// <summary>The enum value's name, its words separated by spaces (PhoneHome gives "Phone Home").</summary>
        public static string ConvertEnumToString(Enum value)
        {
            string name = value.ToString();
            StringBuilder text = new StringBuilder(name.Length + 4);
            for (int i = 0; i < name.Length; i++)
            {
                if (i > 0 && char.IsUpper(name[i]) && char.IsLower(name[i - 1]))
                {
                    text.Append(' ');
                }
                text.Append(name[i]);
            }
            return text.ToString();
        }

        /// <summary>The exception's type and message, those of each inner exception, and the stack trace.</summary>
        public static string FormatException(System.Exception exception)
        {
            StringBuilder text = new StringBuilder();
            for (System.Exception current = exception; current != null; current = current.InnerException)
            {
                text.AppendLine(current.GetType().FullName + ": " + current.Message);
            }
            text.Append(exception.StackTrace);
            return text.ToString();
        }

        /// <summary>The GUID that the text holds, or Guid.Empty when it holds none.</summary>
        public static Guid GetSafeGuid(string text)
        {
            Guid guid;
            return Guid.TryParse(text, out guid) ? guid : Guid.Empty;
        }

        /// <summary>The text with each double quote doubled, for a quoted CSV field; null stays null.</summary>
        public static string EscapeCsvQuotes(string text)
        {
            return text == null ? null : text.Replace("\"", "\"\"");
        }

        private static byte[] ToPng(Image image)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                image.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }
    }
}
