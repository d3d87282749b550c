/*
 * Tests the prize side: the tracker's counters, the gift tally, the visitor's result and the play
 * count. Each call is made directly on the scene's objects and then read back from the test's own
 * files and database.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

public class WheelTests : KioskTest
{
    [Fact]
    public void AddResourcesCountsUpOnlyTheSlotOfTheItemType()
    {
        // Prize3 lands in slot 2, so that counter reads "2". None leaves every slot unchanged.
        scene.resourceTracker.AddResources(new WheelItem { itemType = WheelItem.ItemType.Prize3 });
        scene.resourceTracker.AddResources(new WheelItem { itemType = WheelItem.ItemType.Prize3 });
        scene.resourceTracker.AddResources(new WheelItem { itemType = WheelItem.ItemType.None });

        Assert.Equal(new[] { "0", "0", "2", "0", "0", "0", "0" }, scene.prizeCounts.Select(count => count.text));
    }

    [Fact]
    public void GameResultUpdateCountsThePrizeAndSetsTheVisitorsResult()
    {
        Register();
        form.GameResultUpdate("3");

        JToken tally = DataFile("GiftsData")["Result"][today];
        // The tally holds keys "0" to "7"; only "3" was counted.
        Assert.Equal(new[] { 0, 0, 0, 1, 0, 0, 0, 0 }, Enumerable.Range(0, 8).Select(i => (int)tally[i.ToString()]));
        var (offline, online) = Visitor();
        Assert.Equal("3", (string)offline["result"]);
        Assert.Equal("3", (string)online["result"]);
        Assert.Equal(1, (int)Database("Gifts/" + today + "/3"));
    }

    [Fact]
    public void GameResultUpdateCountsNothingWithoutPersonalDataOrForAStatusOutsideTheWheel()
    {
        Register();
        // With personal data off, nothing is written and the result stays empty.
        scene.gameManager.isPersonalData = false;
        form.GameResultUpdate("3");

        Assert.Null(DataFile("GiftsData"));
        Assert.Null(Database("Gifts"));
        Assert.Equal("", (string)Visitor().offline["result"]);

        scene.gameManager.isPersonalData = true;
        // "9" has no key in the 0 to 7 tally, so it is ignored too.
        form.GameResultUpdate("9");

        Assert.Null(DataFile("GiftsData"));
        Assert.Equal("", (string)Visitor().offline["result"]);
    }

    [Fact]
    public void UpdateUserResultSetsTheCurrentVisitorsResult()
    {
        Register();
        form.UpdateUserResult("won");

        var (offline, online) = Visitor();
        Assert.Equal("won", (string)offline["result"]);
        Assert.Equal("won", (string)online["result"]);
    }

    [Fact]
    public void GameCountAddsOnePlayForTodayOnEachCall()
    {
        // No registration is needed; each call adds one to today's count.
        form.GameCount();
        form.GameCount();

        Assert.Equal(2, (int)Database("No_Of_Times_Played/" + today));
    }

    [Fact]
    public void SaveGameDataPushesOneObjectOfTheDictionary()
    {
        // The quotes must survive the JSON round trip, and the null value comes back as an empty
        // string.
        form.SaveGameData(new Dictionary<string, string> { { "prize", "a \"mug\"" }, { "note", null } });

        JToken gift = Assert.Single(((JObject)Database("Gifts/" + today)).Properties()).Value;
        Assert.True(JToken.DeepEquals(new JObject { { "prize", "a \"mug\"" }, { "note", "" } }, gift));
        Assert.Equal("{}", form.DictionaryToJson(new Dictionary<string, string>()));
    }
}
