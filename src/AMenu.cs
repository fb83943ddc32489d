using UnityEngine;

public class AMenu : MonoBehaviour
{
    static AMenu _instance;

    /// <summary>
    /// The first call finds the scene's AMenu or makes one; later calls do nothing.
    /// </summary>
    public static void CreateInstance()
    {
        if (_instance == null)
        {
            _instance = FindObjectOfType<AMenu>();
            if (_instance == null)
            {
                _instance = new GameObject("AMenu").AddComponent<AMenu>();
            }
        }
    }
}
