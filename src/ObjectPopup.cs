/*
 * Holds a UIGrid reference; its Start, Update and setup methods have empty bodies.
 */
using UnityEngine;

public class ObjectPopup : MonoBehaviour
{

    public UIGrid _objectGrid;

    void Start()
    {

    }

    void Update()
    {

    }

    public void InitObjectPopup()
    {

    }

    private void SetObjectItems()
    {

    }

}
