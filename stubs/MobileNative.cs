// Stand-in for the native pop-up plugin: prints the pop-up and waits for Answer(...)
// from the host program's `answer` command or a test.
using UnityEngine;

public enum MNDialogResult
{
    RATED,
    REMIND,
    DECLINED
}

public class MobileNativeRateUs
{
    public static MobileNativeRateUs open;

    public event System.Action<MNDialogResult> OnComplete;

    private string title;
    private string message;
    private string rate;
    private string later;
    private string no;
    private string androidAppUrl;
    private string appleId;

    public MobileNativeRateUs(string title, string message, string rate, string later, string no)
    {
        this.title = title;
        this.message = message;
        this.rate = rate;
        this.later = later;
        this.no = no;
    }

    public void SetAndroidAppUrl(string url)
    {
        androidAppUrl = url;
    }

    public void SetAppleId(string id)
    {
        appleId = id;
    }

    public void Start()
    {
        Debug.Log("MobileNative: rate pop-up \"" + title + "\" " + message);
        Debug.Log("MobileNative: buttons [" + rate + "] [" + later + "] [" + no + "]");
        open = this;
    }

    public void Answer(MNDialogResult result)
    {
        open = null;
        if (result == MNDialogResult.RATED)
        {
            Application.OpenURL(androidAppUrl);
        }
        if (OnComplete != null)
        {
            OnComplete(result);
        }
    }
}

public class MobileNativeMessage
{
    public static MobileNativeMessage open;

    public event System.Action OnComplete;

    public MobileNativeMessage(string title, string message)
    {
        Debug.Log("MobileNative: message \"" + title + "\" " + message + " [OK]");
        open = this;
    }

    public void Answer()
    {
        open = null;
        if (OnComplete != null)
        {
            OnComplete();
        }
    }
}
