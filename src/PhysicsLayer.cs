/// <summary>
/// Physics layers by number, as the project's layer settings number them.
/// </summary>
public enum PhysicsLayer
{
	/// <summary>
	/// The layer of an enemy's wrapping object in the actor pool (the layer named "Enemy").
	/// </summary>
	OBJECT_WRAP = 9
}
