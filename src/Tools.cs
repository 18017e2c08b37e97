/*
 * Loads a scene by name, then clears the static events of three controller classes.
 */
using UnityEngine;

public static class Tools
{
    public static bool LoadScene(string SceneName)
    {
        // An exception from LoadScene skips all clearing and returns false.
        try
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(SceneName);
            SkillController_EnergyGun.ClearEvents();
            PlayerController.ClearEvents();
            EntityController.ClearEvents();
            return true;
        }
        catch { return false; }
    }
}
