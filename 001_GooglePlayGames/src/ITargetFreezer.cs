/// <summary>
/// A target that item 2 can freeze for a while.
/// </summary>
public interface ITargetFreezer {

	void Freeze ();
}
