/// <summary>
/// A target that can be set off by something else, such as a TargetTrigger plate.
/// </summary>
public interface ITargetTrigger {

	void Trigger ();
}
