/*
 * Packs a name and a list of files into one binary blob, and unpacks such a blob into a static ID
 * string and a static list of decoded bitmaps that CheckFile serves by index through the WhiteLogo
 * to Back constants. The blob is a run of records, each a 4-byte big-endian length followed by
 * that many bytes, with the name first; FileToStream writes it through IntGetBytes and Combine,
 * and GetStream reads it back through BytesToInt and ByteToImage. GetStream has to run before
 * CheckFile can return anything. A separate routine converts 32-bit pixels into a planar 4:2:0
 * buffer.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;

namespace Rain
{
    public static class StreamFileUtils
    {
        /// <summary>
        /// Name decoded from the first record by GetStream and overwritten on each call.
        /// </summary>
        public static string ID;
        public const int WhiteLogo = 0;
        public const int NormalLogo = 1;
        public const int TitleLogo = 2;
        public const int Stamp = 3;
        public const int Back = 4;
        public static List<Bitmap> imageList = new List<Bitmap>();

        /// <summary>
        /// Returns null for an index past the end; a negative index makes the List indexer throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static Bitmap CheckFile(int name)
        {
            if (name < imageList.Count)
                return imageList[name];
            return null;
        }

        /// <summary>
        /// Layout example: name "ab" and one 3-byte file produce 00 00 00 02, 'a', 'b', 00 00 00 03
        /// and the three file bytes, 13 bytes in all. The array has exactly two slots per record,
        /// even slots for lengths and odd slots for data.
        /// </summary>
        public static void FileToStream(string name,string[] files, string path)
        {
            byte[][] files_bytes = new byte[(files.Length+ 1) * 2][];
            files_bytes[1] = Encoding.UTF8.GetBytes(name);
            files_bytes[0] = IntGetBytes(files_bytes[1].Length);
            for (int i=0;i< files.Length;i++)
            {
                files_bytes[(i + 1) * 2 + 1] = FileToByteArray(files[i]);
                files_bytes[(i + 1) * 2] = IntGetBytes(files_bytes[(i + 1) * 2 + 1].Length);
            }
            System.IO.File.WriteAllBytes(path, Combine(files_bytes));
        }

        /// <summary>
        /// Walks the records written by FileToStream: first the ID, then one image per remaining
        /// record while its announced length fits in the bytes left. A record that fails to decode
        /// is skipped, so later images move down one index and no longer line up with the logo
        /// constants; a file shorter than four bytes makes the first Array.Copy throw.
        /// </summary>
        public static void GetStream(string path)
        {
            byte[] streams = FileToByteArray(path);
            byte[] temp = new byte[4];
            int start_index = 4;
            Array.Copy(streams, 0, temp, 0, start_index);
            int count = BytesToInt(temp);

            byte[] ids = new byte[count];

            if (count < streams.Length)
            {
                Array.Copy(streams, start_index, ids, 0, count);
                start_index += count;
            }
            ID = Encoding.UTF8.GetString(ids);

            if (start_index + 4 < streams.Length)
            {
                Array.Copy(streams, start_index, temp, 0, 4);
                count = BytesToInt(temp);
                start_index += 4;
            }

            imageList.Clear();
            while (start_index + count <= streams.Length)
            {
                byte[] drawingImageBytes = new byte[count];
                Array.Copy(streams, start_index, drawingImageBytes, 0, count);
                Bitmap drawingImage = ByteToImage(drawingImageBytes);
                if(drawingImage!=null)
                    imageList.Add(drawingImage);


                start_index += count;
                // Another length field is read only when more than four bytes remain; otherwise
                // the loop stops after the current image.
                if (start_index + 4 < streams.Length)
                {
                    Array.Copy(streams, start_index, temp, 0, 4);
                    count = BytesToInt(temp);
                    start_index += 4;
                }
                else
                {
                    break;
                }
            }
        }

        /// <summary>
        /// The MemoryStream is left open because GDI+ reads from it over the bitmap's lifetime;
        /// data that does not decode, or decodes to a non-Bitmap image and fails the cast, returns
        /// null.
        /// </summary>
        public static Bitmap ByteToImage(byte[] imageData)
        {
            try
            {
                
                return (Bitmap)Image.FromStream(new MemoryStream(imageData));
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Reads four bytes as a big-endian Int32, reversing the passed array in place on
        /// little-endian machines: 00 00 01 02 gives 258.
        /// </summary>
        public static int BytesToInt(byte[] intBytes)
        {
            if (BitConverter.IsLittleEndian)
                Array.Reverse(intBytes);
            return BitConverter.ToInt32(intBytes, 0);
        }

        /// <summary>
        /// int转byte[]
        /// </summary>
        /// <param name="intValue"></param>
        /// <returns></returns>
        public static byte[] IntGetBytes(int intValue)
        {
            // Big-endian output on any machine: 258 becomes 00 00 01 02.
            byte[] intBytes = BitConverter.GetBytes(intValue);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(intBytes);
            return intBytes;
        }

        private static byte[] Combine(params byte[][] arrays)
        {
            byte[] rv = new byte[arrays.Sum(a => a.Length)];
            int offset = 0;
            foreach (byte[] array in arrays)
            {
                Buffer.BlockCopy(array, 0, rv, offset, array.Length);
                offset += array.Length;
            }
            return rv;
        }

        /// <summary>
        /// Reads the whole file; if the stream read throws, File.ReadAllBytes tries again, and its
        /// exception, for instance for a missing file, reaches the caller.
        /// </summary>
        private static byte[] FileToByteArray(string _FileName)
        {
            byte[] _Buffer = null;
            try
            {
                FileStream fileStream = new FileStream(_FileName, FileMode.Open, FileAccess.Read);

                BinaryReader binaryReader = new BinaryReader(fileStream);
                long totalBytes = new FileInfo(_FileName).Length;
                _Buffer = binaryReader.ReadBytes((Int32)totalBytes);
                fileStream.Close();
                fileStream.Dispose();
                binaryReader.Close();
            }
            catch
            {
                _Buffer = File.ReadAllBytes(_FileName);
            }


            return _Buffer;
        }

        /// <summary>
        /// Converts a packed 4-bytes-per-pixel image into width*height luma bytes followed by two
        /// quarter-size chroma planes, taking two source rows per pass. For width 4 and height 2
        /// the buffer is 12 bytes: luma at 0–7, the plane using the -38/-74/112 weights at 8–9 and
        /// the one using 112/-94/-18 at 10–11. Each chroma byte is the average of a 2x2 block, or
        /// of the upper pair when the lower row lies outside src; the loop runs height/2 times, so
        /// an odd last row is not read, and 0 is always returned.
        /// </summary>
        public static int RGB32_to_I420(int width, int height, byte[] src, out byte[] dst)
        {
            int y_index, u_index, v_index, dst_index;
            int src_index = 0;
            int down_src_index = src_index + width * 4;
            dst = new byte[width * height * 3 / 2];
            y_index = 0;
            // u_index writes the second luma row of each pair, one row below y_index; v_index
            // starts at the first chroma plane and dst_index at the second.
            u_index = y_index + width;
            v_index = y_index + width * height;
            dst_index = v_index + (width * height >> 2);
            int w_index, h_index;
            short B = 0, G = 0, R = 0;
            short down_B = B, down_G = G, down_R = R;
            short UV_B = B, UV_G = G, UV_R = R;
            for (h_index = 0; h_index < height / 2; h_index++)
            {
                for (w_index = 0; w_index < width / 2; w_index++)
                {
                    // Of each four source bytes, the first three are read as R, G and B and the
                    // fourth is skipped.
                    R = src[src_index++];
                    G = src[src_index++];
                    B = src[src_index++];
                    src_index++;

                    dst[y_index++] = (byte)(((B * 66 + G * 129 + R * 25 + 128) >> 8) + 16);//y
                    UV_B = B;
                    UV_G = G;
                    UV_R = R;

                    R = src[src_index++];
                    G = src[src_index++];
                    B = src[src_index++];
                    src_index++;

                    dst[y_index++] = (byte)(((B * 66 + G * 129 + R * 25 + 128) >> 8) + 16);//y
                    UV_B += B;
                    UV_G += G;
                    UV_R += R;

                    if (down_src_index < src.Length && u_index < dst.Length)
                    {
                        R = src[down_src_index++];
                        G = src[down_src_index++];
                        B = src[down_src_index++];
                        down_src_index++;

                        dst[u_index++] = (byte)(((B * 66 + G * 129 + R * 25 + 128) >> 8) + 16);
                        UV_B += B;
                        UV_G += G;
                        UV_R += R;

                        R = src[down_src_index++];
                        G = src[down_src_index++];
                        B = src[down_src_index++];
                        down_src_index++;

                        dst[u_index++] = (byte)(((B * 66 + G * 129 + R * 25 + 128) >> 8) + 16);
                        UV_B += B;
                        UV_G += G;
                        UV_R += R;

                        UV_B /= 4;
                        UV_G /= 4;
                        UV_R /= 4;

                    }
                    else
                    {
                        UV_B /= 2;
                        UV_G /= 2;
                        UV_R /= 2;
                    }

                    if (v_index < dst.Length)
                    {
                        dst[v_index++] = (byte)(((UV_B * -38 - UV_G * 74 + UV_R * 112 + 128) >> 8) + 128);
                    }

                    if (dst_index < dst.Length)
                    {
                        dst[dst_index++] = (byte)(((UV_B * 112 - UV_G * 94 - UV_R * 18 + 128) >> 8) + 128);
                    }
                }
                // For odd widths the last column is stepped over: one luma byte in each row of the
                // pair stays zero and its four source bytes are not read.
                if (width % 2 == 1)
                {
                    y_index++;
                    u_index++;
                    src_index += 4;
                    down_src_index += 4;
                }
                // Each index jumps a further row so the next pass starts two rows down, past the
                // row already covered through u_index and down_src_index.
                y_index += width;
                u_index += width;
                src_index += width * 4;
                down_src_index += width * 4;
            }
            return 0;
        }
    }
}
