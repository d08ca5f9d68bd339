/*
 * Each frame, turns every listed object on while the UI manager's current index equals
 * uiIndexEnable and off otherwise.
 */
using UnityEngine;

public class UIObjectDisabler : MonoBehaviour
{

    public int uiIndexEnable;
    public System.Collections.Generic.List<GameObject> objectList = new System.Collections.Generic.List<GameObject>();
    void Start()
    {

    }

    void Update()
    {
        for (int i = 0; i < objectList.Count; i++)
        {
            objectList[i].SetActive(UIManager.instance.currentIndex == uiIndexEnable);
        }

    }
}
