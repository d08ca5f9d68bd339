using UnityEngine;

// Keeps which UI page is showing
public class UIManager : MonoBehaviour
{
    public static UIManager instance;

    public int currentIndex;

    private void Awake()
    {
        instance = this;
    }
}
