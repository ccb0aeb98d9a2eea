using IxroNix;

/// <summary>
/// A panel that shows the stats of the selected entity.
/// </summary>
public interface IEntityStatsPanel
{
	void SetData(EntityData data);
}
