/*
 * Defines the single step that turns a byte matrix of colour values into polygon paths along
 * region borders; the grid sketches such paths for a sample image.
 */
namespace Img4Dat.PathFinder;

/*    
 * Detect path from bitmap.
 * 
 *      1 1 1 1 1 1       paths:            
 *      1 1 2 2 2 1                       
 *      1 1 2 1 2 1                       b. 2-4 4-16 16-14 14-2
 *      1 1 2 1 2 2       a. 1-1 1-5 5-12 1-2 2-4 4-14 14-15 15-13 13-11 11-9 9-7 7-5 |-| 1-12 12-10 10-8 8-6 6-1          
 *      1 1 2 2 2 2                                                                   
 *      1 1 1 1 1 2       c. 4-6 6-8 8-10 10-12 12-14 14-4               
 *      1 1 1 1 1 1 
 */
public interface IPathFinder
{
	PolygonPaths DetectPath(ByteMatrix matrix);
}
