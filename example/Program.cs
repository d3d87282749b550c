// Does the Unity host's part for one visitor: builds the scene, types the form, confirms it, runs
// the frames past the start screen and, if the form was accepted, plays the wheel's result.
using System;
using System.IO;
using System.Linq;
using Firebase.Database;
using UnityEngine;

if (args.Length != 6)
{
    Console.Error.WriteLine("usage: dotnet run --project example -- NAME CITY AGE MOBILE GENDER PRIZE");
    return 2;
}

KioskScene scene = new KioskScene();
FireBaseManager form = scene.fireBaseManager;
form.playerName.text = args[0];
form.city.text = args[1];
form.age.text = args[2];
form.mobileNumber.text = args[3];
form.SetGender(int.Parse(args[4]));
form.DisableAgrrementButton();
form.SaveData();
for (int frame = 0; frame < 25; frame++) Engine.Frame(0.1f);

bool accepted = !scene.gameManager.gamePanels[1].activeSelf;
if (accepted)
{
    form.GameResultUpdate(args[5]);
    scene.resourceTracker.AddResources(new WheelItem { itemType = (WheelItem.ItemType)int.Parse(args[5]) });
    form.ResetForm();
}

Console.WriteLine(accepted ? "Form accepted; prize " + args[5] + " won." : "Form not accepted: a field is empty or agreement is missing.");
Console.WriteLine("Prize counts: " + string.Join(" ", scene.prizeCounts.Select(count => count.text)));
Console.WriteLine("Data files: " + Path.Combine(Application.dataPath, "Data"));
Console.WriteLine("Database file: " + FirebaseDatabase.FilePath);
return 0;
