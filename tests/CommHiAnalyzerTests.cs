using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using DORVINIX.SAT.CommunicationFramework.Fapi.FapiUtilities.Common;
using DORVINIX.SAT.CommunicationFramework.Fapi.FapiUtilities.Examples;
using Xunit;

namespace DORVINIX.SAT.CommunicationFramework.Fapi.FapiUtilities.Tests
{
    public class CommHiAnalyzerTests
    {
        private const PixelFormat Argb = PixelFormat.Format32bppArgb;

        [Fact]
        public void BuiltInSchemeRetrievesMessageSpanningRows()
        {
            var message = Encoding.UTF8.GetBytes("Hello!");
            var pixels = message.Select(b => Pixel(b, 2, 2, 2, 2)).Prepend(Color.White).ToArray();
            Assert.Equal(message, Retrieve(WriteImage(3, 3, Argb, message.Length, 0, pixels)));
        }

        [Fact]
        public void CustomSchemeAppliesEachCountToItsOwnChannel()
        {
            var message = Encoding.UTF8.GetBytes("Hi");
            var pixels = message.Select(b => Pixel(b, 1, 2, 3, 2)).Prepend(Color.FromArgb(2, 3, 2, 1)).ToArray();
            Assert.Equal(message, Retrieve(WriteImage(3, 2, Argb, message.Length, 1, pixels)));
        }

        [Fact]
        public void CheckedMistakesThrowTheirErrorCode()
        {
            AssertFails(ErrorCode.FileNotValid, Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png"));
            AssertFails(ErrorCode.ImageIsNotValid, WriteImage(3, 1, PixelFormat.Format24bppRgb, 0, 0));
            AssertFails(ErrorCode.ImageIsTooSmall, WriteImage(4, 1, Argb, 2, 0));
            AssertFails(ErrorCode.EncodingSchemeIsInvalid, WriteImage(3, 1, Argb, 0, 7));
            AssertFails(ErrorCode.EncodingSchemeIsInvalid, WriteImage(3, 1, Argb, 0, 1, Color.FromArgb(3, 3, 1, 0)));
        }

        [Fact]
        public void ExampleExitsWithOneOnlyOnCodingException()
        {
            var path = WriteImage(3, 1, Argb, 0, 0);
            Assert.Equal(0, Program.Main(new[] {path}));
            File.Delete(path);
            Assert.Equal(1, Program.Main(new[] {path}));
        }

        private static void AssertFails(ErrorCode errorCode, string path)
        {
            Assert.Equal(errorCode, Assert.Throws<CodingException>(() => Retrieve(path)).ErrorCode);
        }

        private static byte[] Retrieve(string path)
        {
            try
            {
                return new CommHiAnalyzer().RetrieveMessage(path);
            }
            finally
            {
                File.Delete(path);
            }
        }

        // Spreads value over blue, green, red and alpha, counts[i] bits each from the top, with
        // every bit above them set so that a broken mask fails.
        private static Color Pixel(int value, params int[] counts)
        {
            var channels = new int[4];
            for (int i = 0, shift = 8; i < 4; i++)
            {
                shift -= counts[i];
                channels[i] = (0xFF << counts[i] | value >> shift & ((1 << counts[i]) - 1)) & 0xFF;
            }

            return Color.FromArgb(channels[3], channels[2], channels[1], channels[0]);
        }

        // Pixels (0,0) and (1,0) hold length and scheme; the given pixels follow from (2,0).
        private static string WriteImage(int width, int height, PixelFormat format, int length, int scheme,
            params Color[] pixels)
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            using (var bmp = new Bitmap(width, height, format))
            {
                bmp.SetPixel(0, 0, Color.FromArgb(255, length, 255, 255));
                bmp.SetPixel(1, 0, Color.FromArgb(255, scheme, 255, 255));
                for (var i = 0; i < pixels.Length; i++)
                    bmp.SetPixel((i + 2) % width, (i + 2) / width, pixels[i]);
                bmp.Save(path, ImageFormat.Png);
            }

            return path;
        }
    }
}
