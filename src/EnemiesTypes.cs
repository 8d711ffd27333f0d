/// <summary>
/// One member per enemy prefab kind: the crawling slug and the winged one.
/// </summary>
public enum EnemiesTypes {
    Slug,
    FlyingSlug
}
