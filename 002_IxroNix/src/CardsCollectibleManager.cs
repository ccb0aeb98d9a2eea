/// <summary>
/// Collectible card inventory manager whose asset path is an empty string.
/// </summary>
public class CardsCollectibleManager : CardsManager<CardsCollectibleManager, CardCollectible> {
    protected override string assetPath {
        get {
            return string.Empty;
        }
    }
}
