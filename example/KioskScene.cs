/*
 * Builds a fresh kiosk scene for the example and the tests. It resets the engine's static state
 * and creates the game manager and the form manager, filling the form's fields as the inspector
 * would. It also makes seven prize counters and hands them to the resource tracker through its
 * private field. Each AddComponent runs Awake at once, before the fields below are set. The
 * closing zero-length frame runs every Start only after all the wiring is done.
 */
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the objects that the kiosk scene holds, sets their fields as the inspector would, and
/// runs Awake and Start.
/// </summary>
public class KioskScene
{
    public readonly GameManager gameManager;
    public readonly FireBaseManager fireBaseManager;
    public readonly ResourceTracker resourceTracker;
    public readonly TextMeshProUGUI[] prizeCounts;

    public KioskScene()
    {
        // Drops the unstarted components and waiting coroutines of any earlier scene, so building
        // a second scene in one run doesn't start or resume the first one's objects.
        Engine.Reset();

        gameManager = new GameObject().AddComponent<GameManager>();
        // The wheel tests switch this off to check that no prize is counted.
        gameManager.isPersonalData = true;
        // Both panels start active; a caller reads panel 1's activeSelf to see whether the form
        // was accepted.
        gameManager.gamePanels = new[] { new GameObject(), new GameObject() };

        fireBaseManager = new GameObject().AddComponent<FireBaseManager>();
        fireBaseManager.playerName = new GameObject().AddComponent<InputField>();
        fireBaseManager.city = new GameObject().AddComponent<InputField>();
        fireBaseManager.age = new GameObject().AddComponent<InputField>();
        fireBaseManager.mobileNumber = new GameObject().AddComponent<InputField>();
        fireBaseManager.genderButtons = new[] { GenderButton(), GenderButton() };
        fireBaseManager.maleSelectedSprite = new Sprite();
        fireBaseManager.maleDefaultSprite = new Sprite();
        fireBaseManager.femaleSelectedSprite = new Sprite();
        fireBaseManager.femaleDefaultSprite = new Sprite();
        fireBaseManager.gameStart = new GameObject();
        // Starts hidden, so a test can see a save turn it on.
        fireBaseManager.gameStart.SetActive(false);
        fireBaseManager.aggrementBtn = new GameObject();
        fireBaseManager.aggrementBtn.AddComponent<Button>();

        // One counter per prize, Prize1 to Prize7 in slots 0 to 6, each starting from "0".
        prizeCounts = Enumerable.Range(0, 7).Select(i => new GameObject().AddComponent<TextMeshProUGUI>()).ToArray();
        foreach (TextMeshProUGUI count in prizeCounts) count.text = "0";
        resourceTracker = new GameObject().AddComponent<ResourceTracker>();
        // The field isn't public, so reflection sets it, before the frame below runs Start.
        typeof(ResourceTracker).GetField("textMeshes", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(resourceTracker, prizeCounts);

        Engine.Frame(0);
    }

    /// <summary>
    /// The Image is what SetGender changes; the tests read its sprite.
    /// </summary>
    static Button GenderButton()
    {
        Button button = new GameObject().AddComponent<Button>();
        button.gameObject.AddComponent<Image>();
        return button;
    }
}
