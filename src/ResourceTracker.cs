using UnityEngine;
using TMPro;

/// <summary>
/// Shows a count for each prize type in textMeshes, with element i matching itemType i + 1.
/// </summary>
public class ResourceTracker : MonoBehaviour
{
    [SerializeField]
    TextMeshProUGUI[] textMeshes;





    public void AddResources(WheelItem winningItem)
    {
        for ( int  i = 0; i <= textMeshes.Length - 1; i++)
        {
            if ((int)winningItem.itemType == i + 1)
            {  
                 // Non-numeric text parses to 0, and the value is written back one higher.
                 int.TryParse(textMeshes[i].text, out int value);
                 textMeshes[i].text = (value + 1).ToString();
            }
        }
    }
}
