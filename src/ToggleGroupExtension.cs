/*
 * Returns the first active toggle of a ToggleGroup, or null when none is on.
 */
using System.Linq;
using UnityEngine.UI;

public static class ToggleGroupExtension
{
    public static Toggle GetActive(this ToggleGroup aGroup)
    {
        return aGroup.ActiveToggles().FirstOrDefault();
    }
}
