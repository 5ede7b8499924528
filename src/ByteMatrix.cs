/*
 * Stores a byte grid in one flat row-major array, where cell (x, y) sits at index x + y * Width,
 * and offers cell access, copying and 4-connected region operations on it. RecolorArea and
 * GetAreaAsList use the same stack-driven walk: a popped point is skipped if it is outside the
 * grid or its value differs from the start cell's, otherwise it is handled and its four neighbours
 * are pushed. The start cell must lie inside the grid, because both methods read it before any
 * bounds check.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Img4Dat
{
    public class ByteMatrix
    {
        /// <summary>
        /// Its length stays Width * Height; the indexer reads and writes it directly, so replacing
        /// it must keep that size.
        /// </summary>
        public byte[] Matrix; 
        public int Width { get; set; }
        public int Height { get; set; }

        /// <summary>
        /// Copies element by element into a new matrix of the same size, so later changes to the
        /// copy do not reach this matrix.
        /// </summary>
        public ByteMatrix Clone()
        {
            ByteMatrix Result= new ByteMatrix(Width, Height);
            for (int i = 0; i <Matrix.Length; i++)
            {
                Result.Matrix[i] = Matrix[i];
            }
            return Result;
        }
        public ByteMatrix(int Width,int Height)
        {
            this.Width = Width;
            this.Height = Height;
            Matrix = new byte[Width*Height];
        }
        /// <summary>
        /// The first array dimension becomes Width and the second Height, so the array is read as
        /// bytes[x, y]; for example, a byte[3, 2] gives Width 3 and Height 2.
        /// </summary>
        public ByteMatrix(byte[,] bytes)
        {
            Width = bytes.GetLength(0);
            Height = bytes.GetLength(1);
            Matrix = new byte[Width * Height];
            for (int y = 0; y < Height;y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    Matrix[x+y*Width]=bytes[x,y];
                }
            }
        }
        /// <summary>
        /// Only the flat index is range-checked by the array, so an x outside [0, Width) with a
        /// valid y lands in a neighbouring row instead of failing; for example, (Width, 0) reads
        /// cell (0, 1).
        /// </summary>
        public byte this[int x, int y]
        {
            get
            {
                return Matrix[x + y * Width];
            }
            set
            {
                Matrix[x + y * Width] = value;
            }
        }


        public void RecolorPixel(int x, int y, byte drawColorIndex)
        {
            this[x,y] = drawColorIndex;
        }
        /// <summary>
        /// Recolors an area with the given colorIndex
        /// </summary>
        /// <param name="x">X of the point in the area</param>
        /// <param name="y">Y of the point in the area</param>
        /// <param name="drawColorIndex">The color that should be used from now on</param>
        public void RecolorArea(int x, int y, byte drawColorIndex)
        {
            var PointsToRecolor = new Stack<iPoint>();
            PointsToRecolor.Push(new iPoint(x, y));
            var oldColorIndex = this[x,y];
            // Without this return the loop would never end, because recoloured cells would still
            // match oldColorIndex and keep pushing each other.
            if (oldColorIndex == drawColorIndex)
            {
                return;
            }
            while (PointsToRecolor.Count != 0)
            {
                var p = PointsToRecolor.Pop();
                //checking boundaries
                if (p.x < 0)
                    continue;
                if (p.y < 0)
                    continue;
                if (p.x >= Width)
                    continue;
                if (p.y >= Height)
                    continue;
                //checking color
                if (oldColorIndex!= this[p.x,p.y])
                    continue;
                //recoloring
                this[p.x,p.y] = drawColorIndex;
                //Adding Points around it
                PointsToRecolor.Push(new iPoint(p.x + 1, p.y));
                PointsToRecolor.Push(new iPoint(p.x, p.y + 1));
                PointsToRecolor.Push(new iPoint(p.x - 1, p.y));
                PointsToRecolor.Push(new iPoint(p.x, p.y - 1));
            }
        }

        [Conditional("DEBUG")]
        public void ToFile(string fileName)
        {
        }

        public Dictionary<int, byte> GetAreaAsList(int x, int y)
        {
            Dictionary<int, byte> res = new Dictionary<int, byte>();
            var PointsToRecolor = new Stack<iPoint>();
            PointsToRecolor.Push(new iPoint(x, y));
            var oldColorIndex = this[x, y];
            while (PointsToRecolor.Count != 0)
            {
                var p = PointsToRecolor.Pop();
                //checking boundaries
                if (p.x < 0)
                    continue;
                if (p.y < 0)
                    continue;
                if (p.x >= Width)
                    continue;
                if (p.y >= Height)
                    continue;
                //checking color
                if (oldColorIndex != this[p.x, p.y])
                    continue;
                // Cells keep their value here, so the dictionary also serves as the visited set;
                // its keys are flat indices and every value equals the start cell's value.
                if (res.ContainsKey(p.x + p.y * Width))
                    continue;
                //collecting
                res.Add(p.x + p.y * Width, this[p.x, p.y]);
                //Adding Points around it
                PointsToRecolor.Push(new iPoint(p.x + 1, p.y));
                PointsToRecolor.Push(new iPoint(p.x, p.y + 1));
                PointsToRecolor.Push(new iPoint(p.x - 1, p.y));
                PointsToRecolor.Push(new iPoint(p.x, p.y - 1));
            }
            return res;
        }

    }
}
