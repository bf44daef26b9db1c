using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;

namespace DORVINIX.SAT.CommunicationFramework.Fapi.FapiUtilities.Common
{
    public abstract class CoderCommon
    {
        // Pixels (0,0) length, (1,0) scheme number and (2,0) custom bit counts, 4 bytes each.
        protected const int HeaderLengthInBytes = 12;

        // Bit counts of each built-in scheme in A, R, G, B order.
        protected static readonly Dictionary<EncodingScheme, byte[]> EncodingSchemeTable =
            new Dictionary<EncodingScheme, byte[]>
            {
                {EncodingScheme.TwoBitsPerChannel, new byte[] {2, 2, 2, 2}}
            };

        protected static void ValidateScheme(byte[] scheme)
        {
            if (scheme.Sum(bits => (int) bits) != 8)
                throw new CodingException(ErrorCode.EncodingSchemeIsInvalid,
                    $"Coding scheme {string.Join(",", scheme)} does not add up to 8 bits");
        }

        protected static BitmapData Lock(Bitmap bmp, ImageLockMode mode)
        {
            return bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), mode, bmp.PixelFormat);
        }

        protected static void Unlock(Bitmap bmp, BitmapData bmpData)
        {
            bmp.UnlockBits(bmpData);
        }

        protected static byte ExtractBits(byte value, byte count, int offset)
        {
            return (byte) ((value >> offset) & ((1 << count) - 1));
        }
    }
}
