/*
 * Tests registration through the form the way a visitor fills it. Each test gets its own data
 * folder and database file from KioskTest. A test checks the user and game-count files, the
 * database nodes, the start screen and panel 1. Engine frames stand in for game time, so a delayed
 * step can be timed exactly.
 */
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RegistrationTests : KioskTest
{
    [Fact]
    public void AFullFormIsSavedCountedAndStartsTheGameAfterTwoSeconds()
    {
        Register();

        var (offline, online) = Visitor();
        foreach (JToken entry in new[] { offline, online })
        {
            Assert.Equal(new object[] { "Asha", "Pune", 30, "98765", "Female" },
                new object[] { (string)entry["playerName"], (string)entry["city"], (int)entry["age"], (string)entry["mobileNumber"], (string)entry["gender"] });
        }
        // One save counts one play today, both offline and in the database.
        Assert.Equal(1, (int)DataFile("GameData")[0][today]);
        Assert.Equal(1, (int)Database("No_Of_Times_Played/" + today));

        Assert.True(form.gameStart.activeSelf);
        // After 1.9 s the start screen is still shown; after 2.1 s in all it is hidden, so it
        // closes between those two points.
        Engine.Frame(1.9f);
        Assert.True(form.gameStart.activeSelf);
        Engine.Frame(0.2f);
        Assert.False(form.gameStart.activeSelf);
        Assert.False(scene.gameManager.gamePanels[1].activeSelf);
    }

    [Fact]
    public void AFormWithAnEmptyFieldSavesNothing()
    {
        // The city is left empty, so validation must stop the save.
        Fill(city: "");
        form.SetGender(0);
        form.DisableAgrrementButton();
        form.SaveData();
        // Three seconds is past the two-second delay, so any delayed step would already have run.
        Engine.Frame(3);

        Assert.Null(DataFile("UserData"));
        Assert.Null(DataFile("GameData"));
        Assert.Null(Database("Users"));
        Assert.True(scene.gameManager.gamePanels[1].activeSelf);
    }

    [Fact]
    public void AfterResetTheNextVisitorMustChooseAGenderAndAgree()
    {
        Register();
        Engine.Frame(2);
        form.ResetForm();

        Assert.Equal(new[] { "", "", "", "" }, new[] { form.playerName.text, form.city.text, form.age.text, form.mobileNumber.text });
        Assert.Same(form.maleDefaultSprite, form.genderButtons[0].GetComponent<Image>().sprite);
        Assert.Same(form.femaleDefaultSprite, form.genderButtons[1].GetComponent<Image>().sprite);
        Assert.True(form.aggrementBtn.GetComponent<Button>().interactable);

        // Agreeing without choosing a gender, then resetting, leaves nothing counted.
        Fill();
        form.DisableAgrrementButton();
        form.SaveData();
        form.ResetForm();
        Fill();
        // Choosing a gender without agreeing doesn't save either, so the count stays 1.
        form.SetGender(0);
        form.SaveData();
        Assert.Equal(1, (int)DataFile("GameData")[0][today]);

        // With both gender and agreement given, the save goes through and the count reaches 2.
        form.DisableAgrrementButton();
        form.SaveData();
        Assert.Equal(2, (int)DataFile("GameData")[0][today]);
        Assert.Equal(2, (int)Database("No_Of_Times_Played/" + today));
    }

    [Fact]
    public void TypedCharactersThatAFieldDoesNotTakeAreDropped()
    {
        // Setting text raises onValueChanged, so the field's filter runs as if the characters were
        // typed: digits and marks leave the name, letters leave the age.
        form.playerName.text = "Jo3hn!";
        form.age.text = "2a5";

        Assert.Equal("John", form.playerName.text);
        Assert.Equal("25", form.age.text);
    }

    [Fact]
    public void SetGenderSwapsTheButtonsSprites()
    {
        form.SetGender(1);
        Assert.Equal("Female", form.gender);
        Assert.Same(form.maleDefaultSprite, form.genderButtons[0].GetComponent<Image>().sprite);
        Assert.Same(form.femaleSelectedSprite, form.genderButtons[1].GetComponent<Image>().sprite);

        form.SetGender(0);
        Assert.Equal("Male", form.gender);
        Assert.Same(form.maleSelectedSprite, form.genderButtons[0].GetComponent<Image>().sprite);
        Assert.Same(form.femaleDefaultSprite, form.genderButtons[1].GetComponent<Image>().sprite);
    }

    [Fact]
    public void GivingAgreementDisablesItsButton()
    {
        form.DisableAgrrementButton();

        Assert.False(form.aggrementBtn.GetComponent<Button>().interactable);
        Assert.True(form.isAgreed);
    }

    [Fact]
    public void ASecondStartGoesOnFromTheFilesOfTheFirstRun()
    {
        Register();
        form.GameResultUpdate("3");
        // The offline entries are keyed by the millisecond of the save.
        Thread.Sleep(5);

        // The new scene keeps the same folder and database file, so it must read the counts the
        // first run wrote.
        scene = new KioskScene();
        Register();

        Assert.Equal(2, (int)DataFile("GameData")[0][today]);
        Assert.Equal(2, (int)Database("No_Of_Times_Played/" + today));
        // The first visitor keeps result "3"; the second has none yet.
        Assert.Equal(new[] { "3", "" }, DataFile("UserData")["Users"][today].Values().Select(entry => (string)entry["result"]));
        Assert.Equal(2, Database("Users/" + today).Count());
        Assert.Equal(1, (int)DataFile("GiftsData")["Result"][today]["3"]);
    }

    [Fact]
    public void AnEmptyUserFileFromAnEarlierRunIsStartedAfresh()
    {
        File.WriteAllText(DataFilePath("UserData"), "");

        scene = new KioskScene();
        Register();

        Assert.Equal("Asha", (string)Visitor().offline["playerName"]);
    }
}
