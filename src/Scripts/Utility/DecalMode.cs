// How a Decal is drawn: DecalsController bakes the level's decals into meshes.
public enum DecalMode
{
	Mesh
}
