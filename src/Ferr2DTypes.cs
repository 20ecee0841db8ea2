/// <summary>
/// Shared 2D terrain types: fill modes, edge directions with None set apart at 100, path loop
/// modes, JSON value kinds and a rebuildable path interface.
/// </summary>
public enum Ferr2DT_FillMode
{
	Closed,
	Skirt,
	None,
	InvertedClosed,
	FillOnlyClosed,
	FillOnlySkirt
}

public enum Ferr2DT_TerrainDirection
{
	Top = 0,
	Left = 1,
	Right = 2,
	Bottom = 3,
	None = 100
}

public interface Ferr2D_IPath
{
	void RecreatePath(bool aFullRebuild);
}

public enum Ferr2D_LoopMode
{
	Stop,
	Loop,
	Next
}

public enum Ferr_JSONType
{
	String,
	Number,
	Object,
	Array,
	Bool
}
