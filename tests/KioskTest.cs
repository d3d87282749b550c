using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

// The tests share the engine's static state and the settings that name the data files.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds the example's scene over a data folder and database file of the test's own.
/// </summary>
public abstract class KioskTest : IDisposable
{
    protected static readonly string today = DateTime.Today.ToString("MM-dd-yyyy");
    readonly string folder = Directory.CreateTempSubdirectory("kiosk").FullName;
    readonly string databaseFile;
    protected KioskScene scene;

    protected FireBaseManager form => scene.fireBaseManager;

    protected KioskTest()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", folder);
        databaseFile = Path.Combine(folder, "database.json");
        Environment.SetEnvironmentVariable("FIREBASE_DATABASE_FILE", databaseFile);
        scene = new KioskScene();
    }

    public void Dispose() => Directory.Delete(folder, true);

    protected void Fill(string city = "Pune")
    {
        form.playerName.text = "Asha";
        form.city.text = city;
        form.age.text = "30";
        form.mobileNumber.text = "98765";
    }

    protected void Register()
    {
        Fill();
        form.SetGender(1);
        form.DisableAgrrementButton();
        form.SaveData();
    }

    protected string DataFilePath(string name) => Path.Combine(folder, "Data", "default_" + name + ".json");

    /// <summary>
    /// The content of Data/default_{name}.json, or null where there is no such file.
    /// </summary>
    protected JToken DataFile(string name)
    {
        string path = DataFilePath(name);
        return File.Exists(path) ? JToken.Parse(File.ReadAllText(path)) : null;
    }

    /// <summary>
    /// The database node at default/{path}, or null where there is none.
    /// </summary>
    protected JToken Database(string path)
    {
        JToken root = File.Exists(databaseFile) ? JToken.Parse(File.ReadAllText(databaseFile))["default"] : null;
        return path.Split('/').Aggregate(root, (node, key) => node?[key]);
    }

    /// <summary>
    /// The one visitor registered today, in the user file and in the database.
    /// </summary>
    protected (JToken offline, JToken online) Visitor() =>
        (Assert.Single(((JObject)DataFile("UserData")["Users"][today]).Properties()).Value,
         Assert.Single(((JObject)Database("Users/" + today)).Properties()).Value);
}
