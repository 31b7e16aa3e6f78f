/*
 * A serializable pair of strings, suffix and valueToCheck, with no behaviour.
 */
using UnityEngine;

[System.Serializable]
public class CurrencyDivisions {
    public string suffix;
    public string valueToCheck;
}
