/*
 * Sets FairyGUI's default font when the object awakes; Start and Update are empty.
 */
using UnityEngine;
using FairyGUI;

public class UITest : MonoBehaviour
{
    private Animation Animation;
        
    private void Awake()
    {
        UIConfig.defaultFont = "GenJyuuGothicX-Normal";
    }

    void Start()
    {
    }

    void Update()
    {
    }
}
