/*
 * Keeps a single instance alive across scene loads: the first Awake claims the static instance and
 * is kept on load, and any later copy destroys itself.
 */
using UnityEngine;

public class UserAccountManager : MonoBehaviour
{
    public static UserAccountManager instance = null;
    private LordeNorUserAccount UserSession;

    void Awake()
    {
     
        if (!instance)
        {
            instance = this;
            UserSession = LordeNorUserAccount.Instance;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
