using BaseClass;
using DG.Tweening;
using FairyGUI;
using XChange;

/// <summary>
/// Base of every panel. UIManager opens it with OpenPanel and closes it with ClosePanel. Showing
/// and hiding take time (the contentPane's "UiInTrans" transition, or a short wait), and then
/// ShowComplete or HideComplete runs.
/// </summary>
public class BaseUi : Window
{
    /// <summary>
    /// Plays the button sound when the panel shows.
    /// </summary>
    public bool IsPlaySound = true;

    private const float WaitTime = 0.25f;

    private bool _isOpen;

    /// <summary>
    /// Shows the window (OnInit on the first time), then GetAllComponent, AddEvent, SetText and
    /// AutoSetText, so a reopened panel shows the current values (TopPanel's counts).
    /// </summary>
    public virtual void OpenPanel()
    {
        // Closed but still on the screen: its hide is playing.
        bool isHiding = !_isOpen && isShowing;
        // Opened again while open: the events are taken off first, so they stay added once.
        if (_isOpen)
        {
            DelEvent();
        }
        _isOpen = true;
        if (isHiding)
        {
            // Opened again while hiding: the hide is dropped and the show plays again.
            StopAnimation();
            DoShowAnimation();
        }
        else
        {
            Show();
        }
        GetAllComponent();
        AddEvent();
        SetText();
        AutoSetText();
    }

    public virtual void OpenPanel(params object[] values)
    {
        OpenPanel();
    }

    public virtual void ClosePanel()
    {
        _isOpen = false;
        DelEvent();
        Hide();
    }

    public virtual void GetAllComponent()
    {
    }

    public virtual void AddEvent()
    {
    }

    public virtual void DelEvent()
    {
    }

    public virtual void SetText()
    {
    }

    /// <summary>
    /// Every text field under contentPane whose data holds a language id gets that string.
    /// </summary>
    public void AutoSetText()
    {
        SetLanguageText(contentPane);
    }

    private static void SetLanguageText(GComponent com)
    {
        foreach (GObject child in com.GetChildren())
        {
            if (child is GTextField)
            {
                if (child.data != null)
                {
                    child.text = Singleton<TableManager>.Instance.LanguageTable.GetString(child.data.ToString());
                }
            }
            else if (child is GComponent)
            {
                SetLanguageText((GComponent)child);
            }
        }
    }

    protected virtual void ShowComplete()
    {
    }

    /// <summary>
    /// Takes the window off the screen, also when a panel calls it in place of an animation.
    /// </summary>
    protected virtual void HideComplete()
    {
        HideImmediately();
    }

    protected override void DoShowAnimation()
    {
        if (IsPlaySound)
        {
            SoundService.sharedInstance.PlayCilp(SoundType.Button_click, 0.5f);
        }
        Transition trans = contentPane.GetTransition("UiInTrans");
        if (trans != null)
        {
            trans.Play(ShowComplete);
        }
        else
        {
            Wait(ShowComplete);
        }
    }

    /// <summary>
    /// A show still playing is dropped: a window closed while showing never completes its show.
    /// </summary>
    protected override void DoHideAnimation()
    {
        StopAnimation();
        Transition trans = contentPane.GetTransition("UiInTrans");
        if (trans != null)
        {
            trans.PlayReverse(HideComplete);
        }
        else
        {
            Wait(HideComplete);
        }
    }

    /// <summary>
    /// A panel without "UiInTrans" shows and hides over a short wait.
    /// </summary>
    private void Wait(TweenCallback callback)
    {
        float time = 0;
        DOTween.To(() => time, x => time = x, 1f, WaitTime).SetId(this).onComplete = callback;
    }

    private void StopAnimation()
    {
        DOTween.Kill(this);
        Transition trans = contentPane.GetTransition("UiInTrans");
        if (trans != null)
        {
            trans.Stop();
        }
    }
}
