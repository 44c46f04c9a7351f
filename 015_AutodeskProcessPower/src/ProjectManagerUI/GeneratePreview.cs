/*
 * Reads a preview bitmap embedded in a drawing file. It checks the header signature, follows a
 * little-endian offset to an image record, matches that record's 16-byte sentinel, and then walks
 * the record's chunk table until it finds a usable chunk of type 2. IsCompleteDib validates that
 * chunk's bytes as a device-independent bitmap before they are pinned and handed to
 * Marshaler.BitmapInfoToBitmap. pickUInt32 decodes every 4-byte field. A short read, an
 * out-of-range value or a mismatch makes ExtractDwgThumbnail return null.
 */
using System;
using System.IO;
using System.Text;
using System.Drawing;
using System.Runtime.InteropServices;
using Autodesk.ProcessPower.PnPProjectManagerUI.Properties;
namespace Autodesk.ProcessPower.ProjectManagerUI
{
    public class GeneratePreview
    {
        /// <summary>
        /// Expected bytes at the start of the image record; compared byte for byte with the 16
        /// bytes read at the record offset.
        /// </summary>
        private byte[] sThumbnailSentinel = new byte[] {
          0x1F, 0x25, 0x6D, 0x07, 0xD4, 0x36, 0x28, 0x28,
          0x9D, 0x57, 0xCA, 0x3F, 0x9D, 0x44, 0x10, 0x2B
        };

        /// <summary>
        /// Returns the decoded bitmap, or null when the signature is not accepted, the record is
        /// out of range or malformed, or no type-2 chunk passes the checks.
        /// </summary>
        public Bitmap ExtractDwgThumbnail(string pwszFileName)
        {
            // FileShare.ReadWrite lets the file be opened even while another process has it open
            // for writing.
            using (FileStream dwgFS = new FileStream(pwszFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                const int nBufLen = 1024;
                byte[] buf = new byte[nBufLen];

                // Only the first 1024 bytes are read, and the header fields used below lie within
                // bytes 0 to 16; any bytes beyond nBytesRead stay zero.
                int nBytesRead = dwgFS.Read(buf, 0, nBufLen);
                Console.WriteLine(LocalResources.IDS_BYTES_READ, nBytesRead.ToString());

                ASCIIEncoding ascii = new ASCIIEncoding();
                // The decoded string is used only for the prefix comparisons that follow.
                string sBuffer = ascii.GetString(buf);
                if (!sBuffer.StartsWith("AC402", StringComparison.Ordinal) &&
                    !sBuffer.StartsWith("AC401", StringComparison.Ordinal) &&
                    !sBuffer.StartsWith("AC1800", StringComparison.Ordinal) &&
                    !sBuffer.StartsWith("AC1018", StringComparison.Ordinal) &&
                    !sBuffer.StartsWith("AC701a", StringComparison.Ordinal) &&
                    !sBuffer.StartsWith("AC1021", StringComparison.Ordinal))
                {
                    // Files with any of the six listed prefixes continue directly; an AC1015
                    // prefix is accepted only when byte 11 is nonzero; any other prefix yields
                    // null.
                    if (!sBuffer.StartsWith("AC1015", StringComparison.Ordinal))
                    {
                        return null;
                    }
                    if (buf[11] < 0x01)
                        return null;
                }

                // Get the absolute position of the image record
                byte[] offset = new byte[4];
                // Bytes 13 to 16 hold the image record's offset, least significant byte first.
                offset[0] = buf[13];
                offset[1] = buf[14];
                offset[2] = buf[15];
                offset[3] = buf[16];

                int nOffset = pickUInt32(offset);
                // The negative test catches offsets with the top bit set, because pickUInt32
                // returns a signed int.
                if (nOffset < 0 || nOffset > dwgFS.Length)
                    return null;
                dwgFS.Position = nOffset;

                byte[] abyBuf = new byte[0x10];
                if (dwgFS.Read(abyBuf, 0, 0x10) == 0)
                    return null;

                for (int idx = 0; idx < abyBuf.Length; ++idx)
                {
                    if (abyBuf[idx] != sThumbnailSentinel[idx])
                        return null;
                }

                // Get overall length of the picture section
                byte[] size = new byte[4];
                if (dwgFS.Read(size, 0, 0x4) == 0)
                    return null;
                int lSize = pickUInt32(size);

                // Get number of chunks at this section
                byte[] nchunks = new byte[1];
                // The chunk count is a single byte, so at most 255 entries are scanned.
                if (dwgFS.Read(nchunks, 0, 0x1) == 0)
                    return null;

                Bitmap thumb = null;
                // Each entry is 9 bytes (type, start, size) read in sequence, so the stream must
                // stay at the next entry until a bitmap chunk is taken.
                for (int nCurrChunk = nchunks[0]; nCurrChunk > 0; --nCurrChunk)
                {
                    byte[] typ = new byte[1];
                    if (dwgFS.Read(typ, 0, 0x1) == 0)
                        return null;

                    byte[] start = new byte[4];
                    if (dwgFS.Read(start, 0, 0x4) == 0)
                        return null;

                    int nStart = pickUInt32(start);

                    byte[] nsize = new byte[4];
                    if (dwgFS.Read(nsize, 0, 0x4) == 0)
                        return null;

                    int nSize = pickUInt32(nsize);

                    // A bitmap was located, read it in bitmap format
                    if (0x2 == typ[0] && nSize <= (100 * 1000 * 1000))
                    {
                        // Comparing against Length - nSize avoids int overflow in nStart + nSize;
                        // for example, 0x7FFFFFF0 + 0x20 would wrap negative.
                        if (nStart < 0 || nSize <= 0 || nStart > dwgFS.Length - nSize)
                            return null;
                        dwgFS.Position = nStart;
                        byte[] imgpix = new byte[nSize];
                        // With throwOnEndOfStream false, ReadAtLeast keeps reading until nSize
                        // bytes arrive or the stream ends, and returns the count actually read.
                        if (dwgFS.ReadAtLeast(imgpix, nSize, false) < nSize)
                            return null;
                        if (!IsCompleteDib(imgpix))
                            return null;
                        // Pinning keeps the garbage collector from moving the array while
                        // BitmapInfoToBitmap reads from its address; the handle is freed
                        // immediately afterwards.
                        GCHandle pinData = GCHandle.Alloc(imgpix, GCHandleType.Pinned);
                        thumb = Autodesk.AutoCAD.Runtime.Marshaler.BitmapInfoToBitmap(pinData.AddrOfPinnedObject());
                        if (pinData.IsAllocated)
                        {
                            pinData.Free();
                        }
                        // Only the first bitmap chunk that passes the checks is used.
                        break;
                    }
                }
                dwgFS.Close();
                return thumb;
            }
        }

        /// <summary>
        /// Assembles four bytes as little-endian, so {0x10,0,0,0} gives 16; byte 3 lands in the
        /// sign bit, so values of 0x80000000 and above come back negative.
        /// </summary>
        private Int32 pickUInt32(Byte[] pBuffer)
        {
            return (pBuffer[0] | pBuffer[1] << 8 | pBuffer[2] << 16 | pBuffer[3] << 24);
        }

        // Checks that the BITMAPINFOHEADER, color table and pixel data all lie within the buffer
        private static bool IsCompleteDib(byte[] dib)
        {
            // 40 bytes is the size of a BITMAPINFOHEADER, and the offsets read below follow its
            // layout.
            if (dib.Length < 40)
                return false;
            int headerSize = BitConverter.ToInt32(dib, 0);
            int width = BitConverter.ToInt32(dib, 4);
            int height = BitConverter.ToInt32(dib, 8);
            int bitCount = BitConverter.ToUInt16(dib, 14);
            int compression = BitConverter.ToInt32(dib, 16);
            long sizeImage = BitConverter.ToUInt32(dib, 20);
            long colorsUsed = BitConverter.ToUInt32(dib, 32);
            if (headerSize < 40 || headerSize > dib.Length || width <= 0 || height == 0 || bitCount == 0 || bitCount > 32)
                return false;
            // Rows are padded to 4-byte boundaries; for example, width 3 at 24 bits gives
            // (72+31)/32*4 = 12 bytes.
            long stride = ((long)width * bitCount + 31) / 32 * 4;
            if (stride > dib.Length)
                return false;
            // The palette uses colorsUsed when it is nonzero, otherwise 2^bitCount entries for 8
            // bits or fewer (8 bits gives 256 entries, 1024 bytes), otherwise none.
            long colors = colorsUsed != 0 ? colorsUsed : (bitCount <= 8 ? 1L << bitCount : 0);
            // Compression 3 with a plain 40-byte header is followed by three 4-byte colour masks.
            long masks = (compression == 3 && headerSize == 40) ? 12 : 0;
            // For compression 0 or 3, the pixel size is the stride times |height|, since a
            // negative height means top-down rows; other compressions use the size stored in the
            // header.
            long pixels = (compression == 0 || compression == 3) ? stride * Math.Abs((long)height) : sizeImage;
            // For example, a 3x2 image at 24 bits needs 40 + 0 + 0 + 12*2 = 64 bytes.
            return (long)headerSize + masks + colors * 4 + pixels <= dib.Length;
        }
    }
}
