/*
 * Holds the selected car ID and variant index as static values.
 */
using UnityEngine;
using System.Text;

public class GameData : MonoBehaviour {

    public static string selectedCarID = PlayerPrefs.GetString("selectedCarID", "car3");
    public static int variantIndex = 0;
}
