/*
 * Enumerates icon identifiers for the application's commands, from opening an image to locking the
 * palette.
 */
namespace Img4Dat;

internal enum AppIcon
{
	OpenImage,
	LoadGraph,
	SaveGraph,
	FindPaths,
	Template,
	Triangulate,
	Undo,
	SelectPath,
	AddPoint,
	DeletePoints,
	MergePoints,
	PointsOnLine,
	PointsOnCircle,
	CircularArc,
	FitBezier,
	MakePeak,
	Pencil,
	Fill,
	Requantize,
	LockPalette
}
