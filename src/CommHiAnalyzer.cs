using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using DORVINIX.SAT.CommunicationFramework.Fapi.FapiUtilities.Common;
using DORVINIX.SAT.CommunicationFramework.Fapi.FapiUtilities.Contracts;

namespace DORVINIX.SAT.CommunicationFramework.Fapi.FapiUtilities
{
    public class CommHiAnalyzer : CoderCommon, IFapiAccessoryDecoder
    {
        private byte[] _message;
        private byte[] _scheme;
        private int _messageLength;

        public byte[] RetrieveMessage(string inputFile)
        {
            ValidateInputFile(inputFile);
            // The bitmap is disposed once the message bytes have been copied out.
            using (var inputImage = new Bitmap(inputFile))
            {
                Init(inputImage);
                return RetrieveMessage(inputImage, _messageLength);
            }
        }

        private static void ValidateInputFile(string inputFile)
        {
            if (!File.Exists(inputFile))
                throw new CodingException(ErrorCode.FileNotValid,
                    $"Input file {inputFile} does not exist");
        }

        private void Init(Bitmap bmp)
        {
            // Metadata is read before the format check because the size check needs
            // _messageLength.
            ExtractMetaInformation(bmp);
            ValidateImageFormat(bmp);
            _message = new byte[_messageLength];
        }

        private void ValidateImageFormat(Bitmap bmp)
        {
            if (bmp.PixelFormat != PixelFormat.Format32bppArgb)
                throw new CodingException(ErrorCode.ImageIsNotValid,
                    $"The format {bmp.PixelFormat} of the input image is invalid. Supported format is 32bit alpha-rgb.");
            // Every message byte takes one 4-byte pixel after the header.
            if (bmp.Height*bmp.Width*4 < _messageLength*4 + HeaderLengthInBytes)
                throw new CodingException(ErrorCode.ImageIsTooSmall,
                    $"Input image of size {bmp.Width} x {bmp.Height} is too small to hold the message of length {_messageLength} to be decoded");
        }

        private void ExtractMetaInformation(Bitmap bmp)
        {
            // The length comes from one red channel, so it is at most 255 bytes.
            _messageLength = bmp.GetPixel(0, 0).R;
            int encodingSchemeInt = bmp.GetPixel(1, 0).R;
            if (!Enum.IsDefined(typeof(EncodingScheme), encodingSchemeInt))
                throw new CodingException(ErrorCode.EncodingSchemeIsInvalid,
                    $"Coding scheme {encodingSchemeInt} is unknown");
            var encodingScheme = (EncodingScheme) encodingSchemeInt;
            if (encodingScheme == EncodingScheme.Custom)
            {
                _scheme = RetrieveSchemeFromInputFile(bmp).Reverse().ToArray();
                ValidateScheme(_scheme);
            }
            else
            {
                _scheme = EncodingSchemeTable[encodingScheme].Reverse().ToArray();
            }
        }

        private static byte[] RetrieveSchemeFromInputFile(Bitmap bmp)
        {
            var metaPixel = bmp.GetPixel(2, 0);
            // A custom scheme is stored in pixel (2,0) as bit counts in A, R, G, B order.
            return new[] {metaPixel.A, metaPixel.R, metaPixel.G, metaPixel.B};
        }

        private byte[] RetrieveMessage(Bitmap bmp, int length)
        {
            var bmpData = Lock(bmp, ImageLockMode.ReadOnly);
            var bmpDataPtr = bmpData.Scan0;
            var byteArraySize = Math.Abs(bmpData.Stride) * bmpData.Height;
            var sourceBuffer = new byte[byteArraySize];
            System.Runtime.InteropServices.Marshal.Copy(bmpDataPtr, sourceBuffer, 0, byteArraySize);

            // Reading starts HeaderLengthInBytes into the buffer and advances one 4-byte pixel per
            // message byte; no stride correction is made between rows.
            for (int messageIndex = 0, bufferIndex = HeaderLengthInBytes; messageIndex < length; messageIndex++)
            {
                // The locked buffer is laid out blue, green, red, alpha per 32bpp ARGB pixel, so
                // channel order is read back to front here.
                var blue = sourceBuffer[bufferIndex];
                var green = sourceBuffer[bufferIndex + 1];
                var red = sourceBuffer[bufferIndex + 2];
                var alpha = sourceBuffer[bufferIndex + 3];
                _message[messageIndex] = RetrieveByteFromChannel(alpha, red, green, blue);
                bufferIndex += 4;
            }

            Unlock(bmp, bmpData);
            return _message;
        }

        private byte RetrieveByteFromChannel(Color pixel)
        {
            return RetrieveByteFromChannel(pixel.A, pixel.R, pixel.G, pixel.B);
        }

        private byte RetrieveByteFromChannel(byte alpha, byte red, byte green, byte blue)
        {
            // Channels are visited blue first so they line up with _scheme, which for built-in
            // schemes is the table entry reversed.
            byte[] pixelChannels = {blue, green, red, alpha};
            byte returnByte = 0;
            for (var i = 0; i < 4; i++)
            {
                var bits = ExtractBits(pixelChannels[i], _scheme[i], 0);
                // Earlier channels end up in higher bits: each step shifts the partial byte left
                // by this channel's bit count before OR-ing in its bits. With a scheme of 2,2,2,2
                // blue lands in bits 7-6 and alpha in bits 1-0.
                returnByte = (byte) (bits | returnByte << _scheme[i]);
            }

            return returnByte;
        }
    }
}
