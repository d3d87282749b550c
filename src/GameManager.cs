using UnityEngine;

/// <summary>
/// Holds the scene's panels; Instance is assigned in Awake.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static GameManager Instance;

    /// <summary>
    /// Set in the scene: whether this kiosk collects personal data.
    /// </summary>
    public bool isPersonalData;

    /// <summary>
    /// Panel 1 is the registration form.
    /// </summary>
    public GameObject[] gamePanels;

    private void Awake()
    {
        Instance = this;
    }
}
