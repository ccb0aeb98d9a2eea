/// <summary>
/// Panel type adding nothing to BasePanelUI; all behavior is inherited.
/// </summary>
public class SocialPanel : BasePanelUI
{
}
