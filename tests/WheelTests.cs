using System.Linq;
using Xunit;

public class WheelTests : KioskTest
{
    [Fact]
    public void AddResourcesCountsUpOnlyTheSlotOfTheItemType()
    {
        scene.resourceTracker.AddResources(new WheelItem { itemType = WheelItem.ItemType.Prize3 });
        scene.resourceTracker.AddResources(new WheelItem { itemType = WheelItem.ItemType.Prize3 });
        scene.resourceTracker.AddResources(new WheelItem { itemType = WheelItem.ItemType.None });

        Assert.Equal(new[] { "0", "0", "2", "0", "0", "0", "0" }, scene.prizeCounts.Select(count => count.text));
    }
}
