/*
 * Holds a width-by-height grid of byte colour indices in one flat array, stored row by row, so
 * pixel (x, y) sits at index x + y·Width. Pixels are read and written through the indexer, and two
 * 4-connected flood walks build on it. One walk repaints an area of one colour; the other collects
 * the area's pixels without changing them. Both walks keep pending positions on a stack and only
 * drop positions outside the grid when they pop them.
 */
using System.Collections.Generic;

namespace Img4Dat
{
    public class ByteMatrix
    {
        public byte[] Matrix;
        public int Width { get; set; }
        public int Height { get; set; }

        /// <summary>
        /// Copies every byte into a new buffer of the same size, so later writes to either matrix
        /// leave the other unchanged.
        /// </summary>
        public ByteMatrix Clone()
        {
            var retVal = new ByteMatrix(Width, Height);
            for (int i = 0; i < Matrix.Length; i++)
            {
                retVal.Matrix[i] = Matrix[i];
            }
            return retVal;
        }

        public ByteMatrix(int Width, int Height)
        {
            this.Width = Width;
            this.Height = Height;
            Matrix = new byte[Width*Height];
        }

        /// <summary>
        /// The first array index is x, so a [3, 2] array gives Width 3 and Height 2, and bytes[2,
        /// 1] lands at flat index 2 + 1·3 = 5.
        /// </summary>
        public ByteMatrix(byte[,] bytes)
        {
            Width = bytes.GetLength(0);
            Height = bytes.GetLength(1);
            Matrix = new byte[Width*Height];
            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    Matrix[x + y*Width] = bytes[x, y];
                }
            }
        }

        public byte this[int x, int y]
        {
            get { return Matrix[x + y*Width]; }
            set { Matrix[x + y*Width] = value; }
        }

        public void RecolorPixel(int x, int y, byte drawColorIndex)
        {
            this[x, y] = drawColorIndex;
        }

        public void RecolorArea(int x, int y, byte drawColorIndex)
        {
            var queue = new Stack<iPoint>();
            queue.Push(new iPoint(x,y));
            // The start colour is read before any bounds check, so (x, y) must lie inside the
            // grid.
            var areaColor = this[x, y];
            // This early return is needed: without it, repainted pixels would still match
            // areaColor, and the walk would never end.
            if (areaColor == drawColorIndex)
                return;
            while(queue.Count != 0)
            {
                iPoint pixel = queue.Pop();
                if (pixel.x < 0 || pixel.y < 0 || pixel.x >= Width || pixel.y >= Height)
                    continue;
                if (areaColor == this[pixel.x, pixel.y])
                {
                    this[pixel.x,pixel.y] = drawColorIndex;
                    queue.Push(new iPoint(pixel.x + 1, pixel.y));
                    queue.Push(new iPoint(pixel.x, pixel.y + 1));
                    queue.Push(new iPoint(pixel.x - 1, pixel.y));
                    queue.Push(new iPoint(pixel.x, pixel.y - 1));
                }
            }
        }
        public Dictionary<int,byte> GetAreaAsList(int x, int y)
        {
            Dictionary<int, byte> retList = new Dictionary<int, byte>();
            var queue = new Stack<iPoint>();
            queue.Push(new iPoint(x, y));
            var areaColor = this[x, y];
            while (queue.Count != 0)
            {
                iPoint pixel = queue.Pop();
                if (pixel.x < 0 || pixel.y < 0 || pixel.x >= Width || pixel.y >= Height)
                    continue;
                if (areaColor == this[pixel.x, pixel.y])
                {
                    // The dictionary is the visited set, keyed by flat index. Nothing is repainted
                    // here, so without this check the walk would keep pushing the same pixels and
                    // never end.
                    int test = pixel.x + pixel.y * Width; 
                    if (retList.ContainsKey(test))
                        continue;
                    // Every stored value equals areaColor, because only matching pixels get this
                    // far.
                    retList.Add(test, this[pixel.x, pixel.y]);
                    queue.Push(new iPoint(pixel.x + 1, pixel.y));
                    queue.Push(new iPoint(pixel.x, pixel.y + 1));
                    queue.Push(new iPoint(pixel.x - 1, pixel.y));
                    queue.Push(new iPoint(pixel.x, pixel.y - 1));
                }
            }
            return retList;
        }
    }
}
