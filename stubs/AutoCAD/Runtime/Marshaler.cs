// Stand-in for the host's marshaling helpers (Autodesk.AutoCAD.Runtime.Marshaler.BitmapInfoToBitmap): a packed device-
// independent bitmap in memory (BITMAPINFOHEADER, colour table, pixels) made into a Bitmap, through the BMP file format.
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;

namespace Autodesk.AutoCAD.Runtime
{
    public static class Marshaler
    {
        public static Bitmap BitmapInfoToBitmap(IntPtr bitmapInfo)
        {
            int headerSize = Marshal.ReadInt32(bitmapInfo, 0);
            int width = Marshal.ReadInt32(bitmapInfo, 4);
            int height = Math.Abs(Marshal.ReadInt32(bitmapInfo, 8));
            int bitCount = Marshal.ReadInt16(bitmapInfo, 14);
            int compression = Marshal.ReadInt32(bitmapInfo, 16);
            int imageSize = Marshal.ReadInt32(bitmapInfo, 20);
            int colorsUsed = Marshal.ReadInt32(bitmapInfo, 32);
            int colors = colorsUsed != 0 ? colorsUsed : bitCount <= 8 ? 1 << bitCount : compression == 3 ? 3 : 0;
            if (imageSize == 0)
                imageSize = (width * bitCount + 31) / 32 * 4 * height;
            int dibSize = headerSize + colors * 4 + imageSize;
            byte[] file = new byte[14 + dibSize];
            file[0] = (byte)'B';
            file[1] = (byte)'M';
            BitConverter.GetBytes(file.Length).CopyTo(file, 2);
            BitConverter.GetBytes(14 + headerSize + colors * 4).CopyTo(file, 10);
            Marshal.Copy(bitmapInfo, file, 14, dibSize);
            using (var stream = new MemoryStream(file))
            using (var image = new Bitmap(stream))
                return new Bitmap(image);
        }
    }
}
