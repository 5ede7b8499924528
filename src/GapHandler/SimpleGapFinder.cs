/*
 * Counts and collects pixels that no uniform area claims. A pixel is claimed when it joins,
 * through 4-connected pixels of its own value, a 2x2 block of that value. FindGaps flood-fills
 * each such area into GapMatrix, then ConvertGapMatrixToList copies every unclaimed pixel's value
 * into GapList and the unclaimed count is returned. GapList is not cleared between calls, so a
 * second call appends to the same keys.
 */
using System.Collections.Generic;

namespace Img4Dat.GapHandler;

/// <summary>
/// Detect all gaps inside a contours
/// </summary>
public class SimpleGapFinder
{
    public Dictionary<int, List<byte>> GapList { get; set; }
    private ByteMatrix GapMatrix { get; set; }

    public SimpleGapFinder()
    {
        GapList = [];
    }

    /// <summary>
    /// Color widths contatnt colors
    /// Calculate the size of non-colored pixels, based on matrix size
    /// </summary>
    /// <param name="matrix"></param>
    /// <returns></returns>
    public int FindGaps(ByteMatrix matrix)
    {
        GapMatrix = new ByteMatrix(matrix.Width, matrix.Height);

        // Every pixel starts counted as a gap and each claimed pixel subtracts one, so a 3x3
        // matrix of a single value returns 0.
        int zeroColor = matrix.Width * matrix.Height;

        // Grouping each unptained zone
        for (int y = 0; y < matrix.Height - 1; y++)
        {
            // Both loops stop one short because the seed test reads x+1 and y+1; a matrix one
            // pixel wide or high seeds nothing and returns Width * Height.
            for (int x = 0; x < matrix.Width - 1; x++)
            {
                if (GapMatrix[x,y] != 0x01 && (matrix[x,y] == matrix[x+1,y]) && (matrix[x,y] == matrix[x, y+1]) && (matrix[x, y] == matrix[x+1, y+1]))
                {
                    Stack<iPoint> pointsToTest = [];
                    pointsToTest.Push(new iPoint(x, y));


                    while (pointsToTest.Count != 0)
                    {
                        iPoint p = pointsToTest.Pop();
                        // Neighbours are compared with the seed value matrix[x, y], and claimed
                        // pixels are skipped, so each pixel is subtracted once.
                        if (p.x < 0 || p.y < 0 || p.x >= matrix.Width || p.y >= matrix.Height
                            || GapMatrix[p.x, p.y] == 0x01 || matrix[x, y] != matrix[p.x, p.y])
                        {
                            continue;
                        }

                        GapMatrix[p.x, p.y] = 0x01;
                        zeroColor--;

                        pointsToTest.Push(new iPoint(p.x-1, p.y));
                        pointsToTest.Push(new iPoint(p.x, p.y-1));
                        pointsToTest.Push(new iPoint(p.x+1, p.y));
                        pointsToTest.Push(new iPoint(p.x, p.y+1));
                    }
                }
            }
        }

        ConvertGapMatrixToList(matrix);

        return zeroColor;
    }

    private void ConvertGapMatrixToList(ByteMatrix matrix)
    {
        for (int y = 0; y < GapMatrix.Height; y++)
        {
            for (int x = 0; x < GapMatrix.Width; x++)
            {
                if (GapMatrix[x, y] != 0)
                {
                    continue;
                }

                // Row-major key, e.g. (2, 1) in a 5-wide matrix gives 7.
                int hash = x + y * GapMatrix.Width;
                if (GapList.ContainsKey(hash))
                {
                    GapList[hash].Add(matrix[x, y]);
                }
                else
                {
                    GapList.Add(hash, [matrix[x, y]]);
                }
            }
        }
    }
}
