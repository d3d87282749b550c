/// <summary>
/// One prize of the wheel; ResourceTracker counts it by itemType.
/// </summary>
[System.Serializable]
public class WheelItem
{
    /// <summary>
    /// None is no tracked prize; Prize1 to Prize7 are shown in ResourceTracker's slots 0 to 6.
    /// </summary>
    public enum ItemType
    {
        None,
        Prize1,
        Prize2,
        Prize3,
        Prize4,
        Prize5,
        Prize6,
        Prize7
    }

    public ItemType itemType;
}
