namespace Img4Dat;

/// <summary>
/// A template placement: image position of the template origin and image pixels per LDraw unit,
/// so a template point is drawn at X = ox * ScaleX + PosX, Y = oy * ScaleY + PosY.
/// </summary>
public record TemplateMeta(float PosX, float PosY, float ScaleX, float ScaleY);
