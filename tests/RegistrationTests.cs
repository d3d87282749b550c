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
        Assert.Equal(1, (int)DataFile("GameData")[0][today]);
        Assert.Equal(1, (int)Database("No_Of_Times_Played/" + today));

        Assert.True(form.gameStart.activeSelf);
        Engine.Frame(1.9f);
        Assert.True(form.gameStart.activeSelf);
        Engine.Frame(0.2f);
        Assert.False(form.gameStart.activeSelf);
        Assert.False(scene.gameManager.gamePanels[1].activeSelf);
    }

    [Fact]
    public void AFormWithAnEmptyFieldSavesNothing()
    {
        Fill(city: "");
        form.SetGender(0);
        form.DisableAgrrementButton();
        form.SaveData();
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

        Fill();
        form.DisableAgrrementButton();
        form.SaveData();
        form.ResetForm();
        Fill();
        form.SetGender(0);
        form.SaveData();
        Assert.Equal(1, (int)DataFile("GameData")[0][today]);

        form.DisableAgrrementButton();
        form.SaveData();
        Assert.Equal(2, (int)DataFile("GameData")[0][today]);
        Assert.Equal(2, (int)Database("No_Of_Times_Played/" + today));
    }
}
