/*
 * Declares two enums and the serializable groups of inspector references for each UI panel: main
 * menu, game, shop, game over, tutorial, animation and loading. These groups are plain data meant
 * to be embedded as fields of a component. Only the shop group and the game over group carry
 * behaviour: hiding the default item buttons, and storing and showing the reward.
 */
using UnityEngine;
using UnityEngine.UI;

public enum WhichGuiIsOpen
{
    Between,
    CanQuit,
    Pause_Gui,
    Game_Gui,
    Shop_Gui,
    Tutorial_Gui,
    RatePopUp_Gui
}

public enum LastPressed_AdButton
{
    EarnConsumable,
    Revive
}

[System.Serializable]
public class Main_Gui
{
    [Header("Panel")]
    public GameObject thisPanel;
    public CanvasGroup thisCanvasGroup;

    [Header("Buttons")]
    public Button play_Btn;
    public Button noAds_Btn;
    public Button leaderBoard_Btn;
    public Button shop_Btn;
    public Button tutorial_Btn;
    public Toggle sound_Toggle;

    [Header("Sprites")]
    public Sprite soundIsOn;
    public Sprite soundIsOff;
    public Sprite no_Ads;
    public Sprite pro_Ads;
}

[System.Serializable]
public class Game_Gui
{
    [Header("Panel")]
    public GameObject thisPanel;
    public CanvasGroup thisCanvasGroup;

    [Header("Texts")]
    public Text score_Txt;
}

[System.Serializable]
public class Shop_Gui
{
    [Header("Panel")]
    public GameObject thisPanel;

    [Header("Buttons")]
    public Button back_Btn;

    [Header("Texts")]
    public Text consumables_Txt;

    [Header("Items")]
    public RectTransform btn1_Row1;
    public RectTransform btn2_Row1;
    public RectTransform btn1_Row2;
    public RectTransform scrollView;

    [Header("Fail Buy Colors")]
    public Color failBuyStart;
    public Color failBuyTarget;

    /// <summary>
    /// Hides only the three default item buttons; the scroll view keeps its state.
    /// </summary>
    public void CloseDefault_Items()
    {
        btn1_Row1.gameObject.SetActive(false);
        btn2_Row1.gameObject.SetActive(false);
        btn1_Row2.gameObject.SetActive(false);
    }
}

[System.Serializable]
public class GameOver_Gui
{
    [Header("Panel")]
    public GameObject thisPanel;
    public CanvasGroup thisCanvasGroup;

    [Header("Buttons")]
    public Button restart_Btn;
    public Button rate_Btn;
    public Button menu_Btn;
    public Button revive_Btn;
    public Button consumables_Btn;

    [Header("Texts")]
    public Text score_Txt;
    public Text bestScore_Txt;
    public Text reward_Txt;

    [Header("Rewards")]
    public float alphaAdButtons;
    public int finalReward;

    /// <summary>
    /// The reward is set equal to the score passed in, overwriting any earlier value in
    /// finalReward.
    /// </summary>
    public void SetRewardNumber(int score)
    {
        finalReward = score;
        // Adding string.Empty turns the int into its text; 12 shows as "12".
        reward_Txt.text = finalReward + string.Empty;
    }
}

[System.Serializable]
public class Tutorial_Gui
{
    [Header("Panel")]
    public GameObject thisPanel;

    [Header("Buttons")]
    public Button skip_Btn;
}

[System.Serializable]
public class Animation_Gui
{
    [Header("Panel")]
    public GameObject thisPanel;
    public CanvasGroup thisCanvasGroup;
}

[System.Serializable]
public class Loading_Gui
{
    [Header("Panel")]
    public GameObject thisPanel;

    [Header("Values")]
    public float Loading_Delay;
}
