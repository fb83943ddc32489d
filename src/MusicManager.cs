using UnityEngine;

public class MusicManager : MonoBehaviour
{
    public bool MenuHasOccuredOnce;

    #region Single Instance
    static MusicManager _instance;
    public static MusicManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(MusicManager)) as MusicManager;
            }
            return _instance;
        }
    }
    #endregion
}
