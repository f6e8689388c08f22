/// <summary>
/// Quest bound to one world area; subclasses can override the WorldArea property.
/// </summary>
public class WorldAreaQuest : Quest {
	protected WorldArea _worldArea;
	public virtual WorldArea WorldArea {
		get { return _worldArea; }
		set { _worldArea = value; }
	}
}
