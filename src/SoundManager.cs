/*
 * Plays the "BGM" track through SoundService on Start and stops it when the S key is pressed.
 */
using UnityEngine;
using XChange;

public class SoundManager : MonoBehaviour
{
    void Start()
    {
        PlayBGM();
    }

    public void PlayBGM()
    {
        SoundService.sharedInstance.PlayBGM("BGM");
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.S))
        {
            SoundService.sharedInstance.StopBGM("BGM");
        }
    }
}
