/*
 * Startup script: registers the public UI package, opens the loading panel on the highest layer,
 * then starts loading GameScene asynchronously, holding the operation in _load.
 */
using BaseClass;
using DG.Tweening;
using FairyGUI;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadScene : MonoBehaviour
{
    
    private AsyncOperation _load;
    
    private void Start()
    {
        UIPackage.AddPackage("FairyGui/" + UiPackageEnum.PublicPackage);
        Singleton<UIManager>.Instance.OpenWindow(UiEnum.LoadPanel, UiLayer.Highest, UiPackageEnum.PublicPackage, 0);
        LoadGameScene();
    }

    public void LoadGameScene()
    {
        _load = SceneManager.LoadSceneAsync("GameScene");
    }
}
