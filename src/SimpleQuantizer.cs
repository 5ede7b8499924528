/*
 * Maps every pixel of an image to the index of its nearest palette color and writes the indices
 * into DestMatrix. The indices are stored in the same order as the pixel array. The constructor
 * copies the raw pixels once. Quantize needs Palette to be set first. It fills a per-color cache
 * that ReQuantize later reuses for selected pixels while excluding given palette indices.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Img4Dat {
    public class SimpleQuantizer {
        public List<Color> Palette { get; set; }

        /// <summary>
        /// Maps a raw pixel value to its palette index; it is rebuilt by each Quantize call and
        /// only ever holds unrestricted results.
        /// </summary>
        private Dictionary<int,byte> colorLookUpTable;

        public ByteMatrix DestMatrix;

        private int[] pixels;
        public SimpleQuantizer(Image source) {
            using Bitmap bitmap = new Bitmap(source);
            colorLookUpTable = new Dictionary<int, byte>();

            //lock over bitmapdate
            Rectangle lockRect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            // The bitmap is locked just long enough to copy Width*Height 32-bit values starting at
            // Scan0 into pixels, then unlocked.
            BitmapData bitmapData = bitmap.LockBits(lockRect, ImageLockMode.ReadOnly, bitmap.PixelFormat);
            IntPtr scan0 = bitmapData.Scan0;

            //copy pixels to array
            int pixelCount = bitmap.Width * bitmap.Height;
            pixels = new int[pixelCount];
            Marshal.Copy(scan0, pixels, 0, pixelCount);
            bitmap.UnlockBits(bitmapData);

            // create empty target matrix
            DestMatrix = new ByteMatrix(bitmap.Width, bitmap.Height);
        }

        public void Quantize() {
            // With fewer than two palette colors nothing is quantized and DestMatrix keeps its
            // prior contents.
            if(Palette.Count < 2)
                return;

            colorLookUpTable = new Dictionary<int, byte>();

            // A run of identical pixel values reuses the previous index, so QuantizePixel is
            // skipped for them.
            int lastPixel = pixels[0];
            byte lastQPixel = QuantizePixel(pixels[0], null);
            for(int i = 0; i < pixels.Length; i++) {
                if(pixels[i] != lastPixel) {
                    lastQPixel = QuantizePixel(pixels[i], null);
                    lastPixel = pixels[i];
                }

                DestMatrix.Matrix[i] = lastQPixel;
            }
        }

        /// <summary>
        /// Each key is a pixel index, and its list holds the palette indices that this pixel may
        /// not take.
        /// </summary>
        public void ReQuantize(Dictionary<int, List<byte>> gapList) {
            foreach(KeyValuePair<int, List<byte>> gap in gapList) {
                DestMatrix.Matrix[gap.Key] = QuantizePixel(pixels[gap.Key], gap.Value);
            }
        }

        protected byte QuantizePixel(int pixelValue, List<byte> ignor) {
            byte result = 0;
            // A cached index is returned unless it is in the ignore list; in that case a full
            // search runs.
            if(colorLookUpTable.ContainsKey(pixelValue)) {
                result = colorLookUpTable[pixelValue];

                if(ignor == null) {
                    return result;
                } else if(!ignor.Contains(result)) {
                    return result;
                }
            }

            int smallestDistance = int.MaxValue;
            // Only R, G and B take part in the distance; alpha is ignored.
            Color sourceColor = Color.FromArgb(pixelValue);
            byte counter = 0;
            while (counter < Palette.Count) {
                if(ignor != null && ignor.Contains(counter)) {
                    counter++;
                    continue;
                }

                Color targetColor = Palette[counter];
                int deltaR = targetColor.R - sourceColor.R;
                int deltaG = targetColor.G - sourceColor.G;
                int deltaB = targetColor.B - sourceColor.B;

                // For source (10,20,30) and palette color (13,24,30), the distance is 9+16+0 = 25.
                int distance = deltaR * deltaR + deltaG * deltaG + deltaB * deltaB;

                // The strict comparison keeps the lowest index on ties, and an exact match ends
                // the search early. If every index is ignored, result stays at the cached index or
                // 0.
                if(distance < smallestDistance) {
                    result = counter;
                    smallestDistance = distance;

                    if(distance == 0) {
                        break;
                    }
                }
                counter++;
            }
            // Results found under an ignore list are not cached, so the cache always holds plain
            // nearest colors.
            if(ignor == null) 
                colorLookUpTable.Add(pixelValue, result);
            return result;
        }
    }
}
