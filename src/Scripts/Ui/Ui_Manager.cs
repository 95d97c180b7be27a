/*
 * Runs the game's menus around play. At start it wires every button, builds the shop grid from the
 * player list, and briefly activates all panels before hiding all but the main menu. Screens
 * change through coroutines that fade CanvasGroup alpha, often behind animation_Gui as a cover
 * panel. Each change records a whichGuiIsOpen value, which the Escape/back handler reads to quit,
 * close the shop or tutorial, or ignore the press. During a round it counts Score and Consumables.
 * At game over it saves them, may show a rate prompt or an interstitial, and runs the
 * rewarded-video buttons through AdLogic to RewardedCompleted, which grants whichever reward
 * Last_AdButton names.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Ui_Manager : MonoBehaviour
{


    /// <summary>
    /// alManager shows leaderboards and achievements and is synchronized after each save in
    /// SaveGameOver. inAppManager handles the no-ads purchase, but only when the store is Google.
    /// </summary>
    [Header("Store Stuff")]
    public ALManager alManager;
    public InAppManager inAppManager;
    [Header("References")]
    public Level_Manager level_Manager;
    public Audio_Manager audio_Manager;
    public CameraMovement cameraMovement;
    public CameraAnimations cameraAnimations;
    public SliceManager sliceManager;
    public PackagesManager packagesManager;
    public PlayerPrefs_Players playerPrefs_Players;
    /// <summary>
    /// Filled by PlayersSetUp in the same order as playerPrefs_Players.Players_SetUp.
    /// Unlock_Selected indexes it by an entry's index field, and LoadSelectedPlayer searches it by
    /// columnName.
    /// </summary>
    public PlayersValues[] Players_Values;


    [Header("Ads References")]
    public Chartboost_Manager chartboost_Manager;
    public UnityAds_Manager unityAds_Manager;
    public Admob_Manager admob_Manager;
    /// <summary>
    /// One cached WaitForSeconds reused by ShowInterstitial_CR, so every interstitial attempt waits
    /// half a second without allocating a new yield object.
    /// </summary>
    private WaitForSeconds delay = new WaitForSeconds(0.5f);

    [Header("Main Guis")]
    public Main_Gui main_Gui;
    public Game_Gui game_Gui;
    public Shop_Gui shop_Gui;
    public GameOver_Gui gameOver_Gui;
    public Tutorial_Gui tutorial_Gui;
    public Animation_Gui animation_Gui;
    public Loading_Gui loading_Gui;

    [Header("Other Values")]
    public bool GetConsumables;
    private bool CanQuit;
    /// <summary>
    /// The round's earned count. IncreaseConsumables raises it and SaveGameOver hands it to the
    /// saved total. Restart, Menu and Revive set it back to 0.
    /// </summary>
    public int Consumables { get; set; }
    /// <summary>
    /// Raised by one per IncreaseScore. At game over it feeds the best-score save, the rate-prompt
    /// threshold and the reward number on the game over screen.
    /// </summary>
    public int Score { get; set; }

    /************************ UNITY FUNCTIONS ************************/

    private GameObject currentPlayer { get; set; }

    /// <summary>
    /// The main menu is the first screen, so the back key quits from the first frame.
    /// </summary>
    private void Awake()
    {
        SetWhichGuiIsOpen(WhichGuiIsOpen.CanQuit);
    }

    private void Start()
    {
        // InitToggles must run before CanvasInitialize. Setting the toggle's isOn before its
        // listener exists keeps the saved sound state from firing HandleSound and its click sound.
        InitToggles();
        CanvasInitialize();
        Loading();
        Consumables = 0;
        Score = 0;
        // Chooses the no-ads button sprite from the saved ad flag, so a past purchase shows
        // immediately.
        SetNoAdsButton_Initialize();
    }


    private void OnEnable()
    {
        // Both ad networks raise static events into the same handler. Subscribing here and
        // removing in OnDisable stops a disabled manager from still receiving rewards.
        Chartboost_Manager.rewardedEvent += RewardedCompleted;
        UnityAds_Manager.rewardedEvent += RewardedCompleted;
    }

    private void OnDisable()
    {
        Chartboost_Manager.rewardedEvent -= RewardedCompleted;
        UnityAds_Manager.rewardedEvent -= RewardedCompleted;
    }

    private void Update()
    {
        // On Android the hardware back button is reported as KeyCode.Escape, so one check covers
        // both.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Android_BackButton();
        }
    }

    /************************ CANVAS INITIALIZE ************************/
    private void CanvasInitialize()
    {

        //MainCanvas
        main_Gui.play_Btn.onClick.AddListener(() =>
        {
            // Every listener below runs its action first and then plays the shared menu click
            // sound.
            StartGame();
            audio_Manager.MenuClick();
        });

        main_Gui.noAds_Btn.onClick.AddListener(() =>
        {
            PurchaseNoAds();
            audio_Manager.MenuClick();
        });


        main_Gui.leaderBoard_Btn.onClick.AddListener(() =>
        {
            LeaderBoards();
            audio_Manager.MenuClick();
        });

        main_Gui.shop_Btn.onClick.AddListener(() =>
        {
            OpenShop();
            audio_Manager.MenuClick();
        });

        main_Gui.tutorial_Btn.onClick.AddListener(() =>
        {
            OpenTutorial();
            audio_Manager.MenuClick();
        });

        // The toggle passes its new isOn value, which HandleSound turns into listener volume,
        // sprite and saved setting.
        main_Gui.sound_Toggle.onValueChanged.AddListener((bool status) =>
        {
            HandleSound(status);
            audio_Manager.MenuClick();
        });

        //ShopCanvas Setup
        shop_Gui.CloseDefault_Items();
        // The grid is built once per scene here, so each item's click listener lasts as long as
        // the scene.
        Shops_Initialize();


        shop_Gui.back_Btn.onClick.AddListener(() =>
        {
            CloseShop();
            audio_Manager.MenuClick();
        });

        //TutorialCanvas
        tutorial_Gui.skip_Btn.onClick.AddListener(() =>
        {
            CloseTutorial();
            audio_Manager.MenuClick();
        });

        //GameOVer

        gameOver_Gui.restart_Btn.onClick.AddListener(() =>
        {
            Restart();
            audio_Manager.MenuClick();
        });

        gameOver_Gui.rate_Btn.onClick.AddListener(() =>
        {
            Rate();
            audio_Manager.MenuClick();
        });

        gameOver_Gui.menu_Btn.onClick.AddListener(() =>
        {
            Menu();
            audio_Manager.MenuClick();
        });

        gameOver_Gui.revive_Btn.onClick.AddListener(() =>
        {
            // Last_AdButton must be set before AdLogic runs. RewardedCompleted reads it to pick
            // the reward, possibly later when a network raises its completion event.
            Last_AdButton = LastPressed_AdButton.Revive;
            AdLogic();
            audio_Manager.MenuClick();
        });

        gameOver_Gui.consumables_Btn.onClick.AddListener(() =>
        {
            Last_AdButton = LastPressed_AdButton.EarnConsumable;
            AdLogic();
            audio_Manager.MenuClick();
        });

    }

    /************************ STORE FUNTIONS ************************/

    //NoAdsStuff
    public void PurchaseNoAds()
    {

        // Only the Google store offers the no-ads purchase. Any other store value gets the "not
        // available" message instead.
        if (packagesManager.whichStore == App_Stores.Google)
        {
            inAppManager.PurchaseNoAds();
        }
        else
        {
            MessagePopUp();
        }

    }


    //REMOVE ADS FUNCTIONS


    public void SetNoAdsButton_Purchase()
    {
        // Same sprite that SetNoAdsButton_Initialize uses once ads are off, so the button looks
        // the same after a purchase and after a restart.
        main_Gui.noAds_Btn.GetComponent<Image>().sprite = main_Gui.pro_Ads;
    }

    public void SetNoAdsButton_Initialize()
    {
        // A true flag means ads are still on, so the button shows the buy sprite. A false flag
        // means no-ads was bought, so it shows the pro sprite.
        if (PlayerPrefs_Saves.LoadCanShowAds())
        {
            main_Gui.noAds_Btn.GetComponent<Image>().sprite = main_Gui.no_Ads;
        }
        else
        {
            main_Gui.noAds_Btn.GetComponent<Image>().sprite = main_Gui.pro_Ads;
        }
    }


    //RATES & LEADERBOARDS OR ACHIEVEMENTS

    //RATE FUNCTIONS
    private void Rate()
    {
        // Opens the store page that matches packagesManager.whichStore. A store value not listed
        // here opens nothing.
        if (packagesManager.whichStore == App_Stores.Amazon)
        {
            Application.OpenURL(packagesManager.AmazonUrlRate);
        }
        else if (packagesManager.whichStore == App_Stores.Google)
        {
            Application.OpenURL(packagesManager.GoogleUrlRate);
        }
        else if (packagesManager.whichStore == App_Stores.IOS)
        {
            Application.OpenURL(packagesManager.IOSUrlRate);
        }
    }

    // ACHIVEMENTS AND LEADERBORADS
    private void Achievements()
    {
        alManager.ShowAchievements();

    }

    private void LeaderBoards()
    {
        alManager.ShowLeaderboards();

    }

    //NATIVE RATE POPUP
    private void OpenRatePopUp(int Score)
    {
        // Needs both the score threshold and the saved permission. For example, a score of 39
        // never prompts, while 40 prompts only until the player rates or declines.
        if (Score >= 40 && PlayerPrefs_Settings.LoadShowRatePopUp())
        {
            NativeRatePopUp();
        }
    }

    private void NativeRatePopUp()
    {
        // Stays empty unless the store is Amazon or Google. The Apple id is set separately from
        // IOSUrlRate, so both platforms get a value.
        string UrlParameter = string.Empty;

        if (packagesManager.whichStore == App_Stores.Amazon)
        {
            UrlParameter = packagesManager.AmazonUrlRate;
        }
        else if (packagesManager.whichStore == App_Stores.Google)
        {
            UrlParameter = packagesManager.GoogleUrlRate;
        }

        MobileNativeRateUs RateUs = new MobileNativeRateUs("Do you Like this Game?", "Please take a moment to rate it.\nThank you!", "Rate App", "Later", "No,Thanks");
        RateUs.SetAndroidAppUrl(UrlParameter);
        RateUs.SetAppleId(packagesManager.IOSUrlRate);
        // The handler is attached before Start so the dialog's result is always received.
        RateUs.OnComplete += OnRatePopUpClose;
        RateUs.Start();
    }
    void OnRatePopUpClose(MNDialogResult result)
    {
        // RATED and DECLINED both clear the saved permission, so OpenRatePopUp never prompts
        // again. REMIND leaves it set, so a later game over at 40 or more prompts again.
        switch (result)
        {
            case MNDialogResult.RATED:
                PlayerPrefs_Settings.SaveCanShowRatePopUp(false);
                break;
            case MNDialogResult.REMIND:
                break;
            case MNDialogResult.DECLINED:
                PlayerPrefs_Settings.SaveCanShowRatePopUp(false);
                break;
        }
    }

    //NATIVE MESSAGE POPUP
    private void MessagePopUp()
    {
        MobileNativeMessage message = new MobileNativeMessage(" Not Available !", "Coming Soon !");
        message.OnComplete += OnMessageClose;
    }

    void OnMessageClose()
    {
    }





    /************************ MAIN GUI FUNCTIONS ************************/


    private void InitToggles()
    {
        // Matches the toggle state and sprite to the saved sound setting. It does not touch the
        // audio volume itself.
        bool sound = PlayerPrefs_Settings.LoadSoundSetUp();

        if (sound)
        {
            main_Gui.sound_Toggle.isOn = true;
            main_Gui.sound_Toggle.GetComponent<Image>().sprite = main_Gui.soundIsOn;
        }
        else
        {
            main_Gui.sound_Toggle.isOn = false;
            main_Gui.sound_Toggle.GetComponent<Image>().sprite = main_Gui.soundIsOff;
        }
    }

    /// <summary>
    /// true gives volume 1 and the on sprite; false gives volume 0 and the off sprite. Each change
    /// is saved straight away, so InitToggles restores it next launch.
    /// </summary>
    private void HandleSound(bool status)
    {
        if (status)
        {
            audio_Manager.SetAudioListernerVolume(1f);
            main_Gui.sound_Toggle.GetComponent<Image>().sprite = main_Gui.soundIsOn;
            PlayerPrefs_Settings.SaveSoundSetUp(true);
        }
        else
        {
            audio_Manager.SetAudioListernerVolume(0f);
            main_Gui.sound_Toggle.GetComponent<Image>().sprite = main_Gui.soundIsOff;
            PlayerPrefs_Settings.SaveSoundSetUp(false);
        }
    }



    public void StartGame()
    {
        // The camera size is set before the fade starts, so the zoom and the menu fade begin
        // together.
        cameraAnimations.SetOrthographicSize();
        // Stopping by the same string name before starting means a repeated call restarts the
        // transition instead of running two fades on one CanvasGroup.
        StopCoroutine("StartGame_CR");
        StartCoroutine("StartGame_CR");
    }

    private IEnumerator StartGame_CR()
    {
        // Game_Gui is set at once, so the back key does nothing during the fade or the round.
        SetWhichGuiIsOpen(WhichGuiIsOpen.Game_Gui);

        // Stops a second Play press while the menu fades out.
        main_Gui.thisCanvasGroup.interactable = false;
        float t = 0f;
        float lerpDuration = 0.4f;

        while (t < 1f)
        {
            // t is normalized time. At 60 fps, deltaTime of about 0.0167 divided by 0.4 adds about
            // 0.042 per frame, so the fade takes about 24 frames. Lerp clamps t, so an overshoot
            // past 1 still gives exactly 0.
            t += Time.deltaTime / lerpDuration;
            main_Gui.thisCanvasGroup.alpha = Mathf.Lerp(1f, 0f, t);
            yield return null;
        }

        // The menu is hidden first, then its alpha and interactable are restored, so it shows
        // correctly when Menu_CR turns it back on.
        main_Gui.thisPanel.SetActive(false);
        main_Gui.thisCanvasGroup.interactable = true;
        main_Gui.thisCanvasGroup.alpha = 1f;

        game_Gui.thisPanel.SetActive(true);
        // Alpha is forced to 0 before activation so the game panel does not flash at full opacity
        // for one frame.
        game_Gui.thisCanvasGroup.alpha = 0;
        t = 0f;
        lerpDuration = 0.4f;

        while (t < 1f)
        {
            t += Time.deltaTime / lerpDuration;
            game_Gui.thisCanvasGroup.alpha = Mathf.Lerp(0f, 1f, t);
            yield return null;
        }

        // The round starts only after the game panel is fully visible.
        sliceManager.Begin();

    }

    /*********** GAME GUI FUNCTIONS ***********/
    public void IncreaseScore()
    {
        // The label is rewritten on each point; the string concatenation converts the number to
        // text.
        Score += 1;
        game_Gui.score_Txt.text = Score + "";
    }
    public void IncreaseConsumables()
    {
        // Kept only in memory until SaveGameOver adds it to the saved total.
        Consumables += 1;
    }

    /*********** SHOP FUNCTIONS ***********/

    //Shops_Initialize


    private void SetConsumablesTexts()
    {
        // Shows the saved total from PlayerPrefs_Saves, not the in-round Consumables count.
        shop_Gui.consumables_Txt.text = string.Empty + PlayerPrefs_Saves.LoadConsumables();
    }

    private void OpenShop()
    {
        SetConsumablesTexts();
        StopCoroutine("OpenShop_CR");
        StartCoroutine("OpenShop_CR");
    }

    private void CloseShop()
    {
        SetConsumablesTexts();
        StopCoroutine("CloseShop_CR");
        StartCoroutine("CloseShop_CR");
    }

    private IEnumerator OpenShop_CR()
    {
        // Between makes the back key do nothing mid-transition. Shop_Gui is set only after the
        // cover fades out, so back can close the shop only once it is fully shown.
        SetWhichGuiIsOpen(WhichGuiIsOpen.Between);

        // animation_Gui covers the screen. It fades in over 0.2 s, the panels are swapped while it
        // is opaque, and it fades out over 0.2 s, about 0.4 s in all.
        animation_Gui.thisPanel.SetActive(true);
        animation_Gui.thisCanvasGroup.alpha = 0;
        float t = 0f;
        float lerpDuration = 0.2f;

        while (t < 1f)
        {
            t += Time.deltaTime / lerpDuration;
            animation_Gui.thisCanvasGroup.alpha = Mathf.Lerp(0f, 1f, t);
            yield return null;
        }

        main_Gui.thisPanel.SetActive(false);
        shop_Gui.thisPanel.SetActive(true);

        t = 0f;
        while (t < 1f)
        {
            t += Time.deltaTime / lerpDuration;
            animation_Gui.thisCanvasGroup.alpha = Mathf.Lerp(1f, 0f, t);
            yield return null;
        }


        animation_Gui.thisPanel.SetActive(false);

        SetWhichGuiIsOpen(WhichGuiIsOpen.Shop_Gui);

    }

    /// <summary>
    /// Mirrors OpenShop_CR with the panels swapped back. It ends in CanQuit, so back from the main
    /// menu quits again.
    /// </summary>
    private IEnumerator CloseShop_CR()
    {
        SetWhichGuiIsOpen(WhichGuiIsOpen.Between);

        animation_Gui.thisPanel.SetActive(true);
        animation_Gui.thisCanvasGroup.alpha = 0;
        float t = 0f;
        float lerpDuration = 0.2f;

        while (t < 1f)
        {
            t += Time.deltaTime / lerpDuration;
            animation_Gui.thisCanvasGroup.alpha = Mathf.Lerp(0f, 1f, t);
            yield return null;
        }

        main_Gui.thisPanel.SetActive(true);
        shop_Gui.thisPanel.SetActive(false);

        t = 0f;
        while (t < 1f)
        {
            t += Time.deltaTime / lerpDuration;
            animation_Gui.thisCanvasGroup.alpha = Mathf.Lerp(1f, 0f, t);
            yield return null;
        }

        animation_Gui.thisPanel.SetActive(false);

        SetWhichGuiIsOpen(WhichGuiIsOpen.CanQuit);

    }
    /// <summary>
    /// Lays out one button per player in two columns. Spacing comes from the template buttons
    /// btn1_Row1, btn2_Row1 and btn1_Row2, and the scroll content is resized to fit the rows.
    /// </summary>
    private void Shops_Initialize()
    {

        int nrOfPlayers = playerPrefs_Players.Players_SetUp.Length;
        Vector2 originalSize = shop_Gui.btn1_Row1.rect.size;
        // Row pitch is the vertical distance between the first button of row 1 and the first
        // button of row 2.
        float deltaY = Mathf.Abs(shop_Gui.btn1_Row2.localPosition.y - shop_Gui.btn1_Row1.localPosition.y);
        float firstRowX = shop_Gui.btn1_Row1.localPosition.x;
        float secondRowX = shop_Gui.btn2_Row1.localPosition.x;
        float firstRowY = shop_Gui.btn1_Row1.localPosition.y;
        Vector2 scrollSize = shop_Gui.scrollView.rect.size;
        int nrOfColum = 2;

        //FIRST CLAUCULATE HEIGHT BY HOW MANY ROW WE NEED
        float ScrollHeight = 2 * Mathf.Abs(firstRowY);
        int tempRow = nrOfPlayers;
        tempRow = tempRow / nrOfColum;
        if (nrOfPlayers % nrOfColum == 0)
        {
            tempRow -= 1;
        }

        for (int j = 0; j < tempRow; j++)
        {
            ScrollHeight += deltaY;
        }

        // The content never shrinks below the scroll view's current height, so a short list still
        // fills the view.
        if (ScrollHeight <= scrollSize.y)
        {
            ScrollHeight = scrollSize.y;
        }

        shop_Gui.scrollView.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, scrollSize.x);
        shop_Gui.scrollView.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, ScrollHeight);

        int tempCounter = 0;
        float tempPositionX = 0f;
        float tempPositionY = firstRowY;

        // The column comes from i%2. tempCounter moves down one row after every two items. i=0 and
        // i=1 sit on row 1; at i=2 the counter reaches 2, Y drops by deltaY and the counter
        // restarts.
        for (int i = 0; i < nrOfPlayers; i++)
        {
            //X SETUP
            if (i % nrOfColum == 0)
            {
                tempPositionX = firstRowX;
            }
            else if (i % nrOfColum == 1)
            {
                tempPositionX = secondRowX;
            }

            //Y SETUP
            if (tempCounter == nrOfColum)
            {
                tempPositionY -= deltaY;
                tempCounter = 0;
            }

            // Each item is a clone of the template. Its world position is kept while it is
            // reparented, then replaced by the computed localPosition below.
            GameObject newItem = Instantiate(shop_Gui.btn1_Row1.gameObject);
            newItem.transform.SetParent(shop_Gui.scrollView.transform, true);
            newItem.SetActive(true);

            //Setup Name of Button
            newItem.name = "Button " + playerPrefs_Players.Players_SetUp[i].columnName;

            //Setup Button
            Button tempBtn = newItem.GetComponent<Button>();
            // GetComponentsInChildren<Transform>(true) returns the root at index 0, then the
            // children, inactive ones included, in hierarchy order. Indices 1, 2 and 4 therefore
            // depend on the template's exact child order.
            Image tempBtn_Img = newItem.GetComponentsInChildren<Transform>(true)[1].gameObject.GetComponent<Image>();
            GameObject unLockItems = newItem.GetComponentsInChildren<Transform>(true)[2].gameObject;
            Text tempBtn_Txt = newItem.GetComponentsInChildren<Transform>(true)[4].gameObject.GetComponent<Text>();

            // Declared inside the loop, so each click listener captures its own entry and not the
            // last one.
            PlayersSetUp tmpPlayer = playerPrefs_Players.Players_SetUp[i];

            tempBtn.onClick.AddListener(() =>
            {
                Unlock_Selected(tmpPlayer, unLockItems, unLockItems.GetComponent<Image>());
            });

            tempBtn_Img.sprite = tmpPlayer.shopSprite;

            // Only "unlocked" and "locked" change the overlay. Any other status leaves it as it
            // was on the cloned template.
            if (tmpPlayer.status.Equals("unlocked"))
            {
                unLockItems.SetActive(false);
            }
            else if (tmpPlayer.status.Equals("locked"))
            {
                unLockItems.SetActive(true);
            }

            tempBtn_Txt.text = string.Empty + tmpPlayer.price;


            //RECTRANSFORM COMPONENT
            RectTransform tempRtc = newItem.GetComponent<RectTransform>();
            // Every clone is resized to the template's original size, whatever the reparenting did
            // to its rect.
            tempRtc.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, originalSize.x);
            tempRtc.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, originalSize.y);
            tempRtc.localPosition = new Vector3(tempPositionX, tempPositionY, 0);

            tempCounter++;
        }
    }

    /// <summary>
    /// Selects an owned player or buys a locked one with saved consumables. Either success closes
    /// the shop and swaps the level's mesh. A failed purchase only flashes the lock overlay and
    /// plays the cancel sound.
    /// </summary>
    private void Unlock_Selected(PlayersSetUp value, GameObject unLockItems, Image Unlock_Img)
    {
        bool unlockedOrBuyed = false;

        if (value.status.Equals("unlocked"))
        {
            unlockedOrBuyed = true;
            audio_Manager.PlayerSelect();
        }
        else if (value.status.Equals("locked"))
        {
            if (PlayerPrefs_Saves.LoadConsumables() >= value.price)
            {
                // Spends by passing the price negated to the consumables save. The unlock is
                // stored by column name, and the overlay is hidden at once.
                PlayerPrefs_Saves.SaveConsumables(-value.price);
                PlayerPrefs_Players.UnLockPlayer(value.columnName);
                unLockItems.SetActive(false);
                // The status changes in memory too, so the next click on this button goes through
                // the unlocked branch.
                value.status = "unlocked";
                unlockedOrBuyed = true;
                audio_Manager.PlayerBuy();
            }
            else if (PlayerPrefs_Saves.LoadConsumables() < value.price)
            {
                //FAil Buy Effect
                StartCoroutine(FailBuy_CR(Unlock_Img));
                audio_Manager.PlayerCancel();

            }
        }

        if (unlockedOrBuyed)
        {
            CloseShop();
            SetConsumablesTexts();
            PlayerPrefs_Players.SaveSelectedPlayer_Name(value.columnName);
            // value.index must equal the entry's position in Players_SetUp, because PlayersSetUp
            // fills Players_Values in that order.
            level_Manager.TargetMesh = Players_Values[value.index].playerMesh;
            level_Manager.SetDefaultGOsMesh();
            level_Manager.SetAllRandomColors();

        }


    }

    /// <summary>
    /// Tints the image to failBuyTarget over 0.1 s and back over 0.1 s. It ends on failBuyStart,
    /// not on whatever colour the image had before.
    /// </summary>
    private IEnumerator FailBuy_CR(Image tempImage)
    {

        Color startColor = shop_Gui.failBuyStart;
        Color targetColor = shop_Gui.failBuyTarget;

        float t = 0f;
        float lerpDuration = 0.1f;

        while (t < 1f)
        {
            t += Time.deltaTime / lerpDuration;
            tempImage.color = Color.Lerp(startColor, targetColor, t);
            yield return null;
        }

        t = 0f;

        while (t < 1f)
        {
            t += Time.deltaTime / lerpDuration;
            tempImage.color = Color.Lerp(targetColor, startColor, t);
            yield return null;
        }

    }

    /// <summary>
    /// Replaces Players_Values with a fresh array built from Players_SetUp. It must run before
    /// LoadSelectedPlayer or any shop selection, because both read this array.
    /// </summary>
    public void PlayersSetUp()
    {
        int nrOfPlayers = playerPrefs_Players.Players_SetUp.Length;
        Players_Values = new PlayersValues[nrOfPlayers];

        for (int i = 0; i < nrOfPlayers; i++)
        {
            PlayersSetUp player = playerPrefs_Players.Players_SetUp[i];
            PlayersValues player_Value = new PlayersValues();
            player_Value.columnName = player.columnName;
            player_Value.playerMesh = player.playerMesh;

            Players_Values[i] = player_Value;
        }
    }

    public void LoadSelectedPlayer()
    {
        string selectedName = PlayerPrefs_Players.LoadSelectedPlayer_Name();
        Mesh tempMesh = null;
        bool playerExist = false;

        // Linear search by columnName. The first match wins, and its mesh becomes the level's
        // target.
        for (int i = 0; i < Players_Values.Length; i++)
        {
            if (Players_Values[i].columnName.Equals(selectedName))
            {
                tempMesh = Players_Values[i].playerMesh;
                playerExist = true;
                break;
            }
        }

        // If the saved name matches no entry, the first player is used and saved, so later loads
        // find it. This needs at least one entry.
        if (!playerExist)
        {
            PlayerPrefs_Players.SaveSelectedPlayer_Name(Players_Values[0].columnName);
            tempMesh = Players_Values[0].playerMesh;
            print("No Player Found");
        }

        level_Manager.TargetMesh = tempMesh;
    }

    /*********** TUTORIAL FUNCTIONS ***********/
    private void OpenTutorial()
    {
        // Recording Tutorial_Gui lets the back key close the tutorial like its skip button does.
        SetWhichGuiIsOpen(WhichGuiIsOpen.Tutorial_Gui);
        tutorial_Gui.thisPanel.SetActive(true);
    }

    private void CloseTutorial()
    {
        SetWhichGuiIsOpen(WhichGuiIsOpen.CanQuit);
        tutorial_Gui.thisPanel.SetActive(false);
    }

    /*********** GAME OVER FUNCTIONS ***********/

    public void SaveGameOver()
    {
        // Adds the round's consumables, offers the score as a best score, then writes PlayerPrefs
        // to disk before the remote sync.
        PlayerPrefs_Saves.SaveConsumables(Consumables);
        bool saved = PlayerPrefs_Saves.SaveBestScore(Score);
        PlayerPrefs.Save();
        alManager.Synchronize();
    }
    /// <summary>
    /// Runs the ad steps before filling the texts. The rate prompt uses the round's Score, the
    /// interstitial counter advances, and the rewarded buttons are shown only if a reward can be
    /// given.
    /// </summary>
    public void SetGameOver()
    {
        //ADs
        OpenRatePopUp(Score);
        Interstitial_AdLogic();
        IsRewardedVideo_Available();


        gameOver_Gui.score_Txt.text = Score + string.Empty;
        gameOver_Gui.bestScore_Txt.text = PlayerPrefs_Saves.LoadBestScore() + string.Empty;
        // The game over screen derives its reward display from the round's Score.
        gameOver_Gui.SetRewardNumber(Score);
        cameraAnimations.CheckTargetVisible();
    }

    public void OpenGameOver()
    {
        StopCoroutine("OpenGameOver_CR");
        StartCoroutine("OpenGameOver_CR");
    }

    /// <summary>
    /// Fades the game panel out over 0.2 s and the game over panel in over 0.4 s. whichGuiIsOpen
    /// keeps the value StartGame set, so back does nothing here.
    /// </summary>
    private IEnumerator OpenGameOver_CR()
    {

        float t = 0f;
        float lerpDuration = 0.2f;

        while (t < 1f)
        {
            t += Time.deltaTime / lerpDuration;
            // SmoothStep eases both ends. At t=0.25 it gives 0.15625, so alpha is 0.84375, where a
            // linear fade would give 0.75.
            game_Gui.thisCanvasGroup.alpha = Mathf.Lerp(1f, 0f, Mathf.SmoothStep(0, 1, t));
            yield return null;
        }

        game_Gui.thisPanel.SetActive(false);
        gameOver_Gui.thisPanel.SetActive(true);


        t = 0f;
        lerpDuration = 0.4f;

        while (t < 1f)
        {
            t += Time.deltaTime / lerpDuration;
            gameOver_Gui.thisCanvasGroup.alpha = Mathf.Lerp(0f, 1f, Mathf.SmoothStep(0, 1, t));
            yield return null;
        }

    }

    /// <summary>
    /// Clears the round's counters before the transition, so the next round starts from 0.
    /// </summary>
    public void Restart()
    {
        Score = 0;
        Consumables = 0;

        StopCoroutine("Restart_CR");
        StartCoroutine("Restart_CR");

    }

    private IEnumerator Restart_CR()
    {

        animation_Gui.thisPanel.SetActive(true);

        float t = 0f;
        float lerpDuration = 0.3f;

        while (t < 1f)
        {
            t += Time.deltaTime / lerpDuration;
            animation_Gui.thisCanvasGroup.alpha = Mathf.Lerp(0f, 1f, Mathf.SmoothStep(0, 1, t));
            yield return null;
        }

        // While the cover is opaque, the game over panel is hidden and the game panel is restored
        // at full alpha with its score reset to "0". The slice manager, camera and colours are
        // then reset and the new round begins.
        gameOver_Gui.thisPanel.SetActive(false);

        game_Gui.thisPanel.SetActive(true);
        game_Gui.thisCanvasGroup.alpha = 1;
        game_Gui.thisCanvasGroup.interactable = true;
        game_Gui.score_Txt.text = "0";

        sliceManager.Reset();
        cameraMovement.ResetCameraPosition();
        cameraAnimations.TargetCameraSize();
        level_Manager.SetAllRandomColors();
        sliceManager.Begin();

        t = 0f;

        while (t < 1f)
        {
            t += Time.deltaTime / lerpDuration;
            animation_Gui.thisCanvasGroup.alpha = Mathf.Lerp(1f, 0f, Mathf.SmoothStep(0, 1, t));
            yield return null;
        }

        animation_Gui.thisPanel.SetActive(false);
        // Re-enables both rewarded buttons, which the last game over may have greyed out.
        ResetAdButtons();

    }

    public void Menu()
    {
        Score = 0;
        Consumables = 0;

        StopCoroutine("Menu_CR");
        StartCoroutine("Menu_CR");
    }

    /// <summary>
    /// Same covered transition as Restart_CR. It uses StartCameraSize instead of TargetCameraSize
    /// and does not start a round, and it ends in CanQuit.
    /// </summary>
    private IEnumerator Menu_CR()
    {

        animation_Gui.thisPanel.SetActive(true);

        float t = 0f;
        float lerpDuration = 0.3f;

        while (t < 1f)
        {
            t += Time.deltaTime / lerpDuration;
            animation_Gui.thisCanvasGroup.alpha = Mathf.Lerp(0f, 1f, Mathf.SmoothStep(0, 1, t));
            yield return null;
        }

        gameOver_Gui.thisPanel.SetActive(false);
        main_Gui.thisPanel.SetActive(true);
        main_Gui.thisCanvasGroup.alpha = 1;
        main_Gui.thisCanvasGroup.interactable = true;


        sliceManager.Reset();
        cameraMovement.ResetCameraPosition();
        cameraAnimations.StartCameraSize();
        level_Manager.SetAllRandomColors();

        t = 0f;

        while (t < 1f)
        {
            t += Time.deltaTime / lerpDuration;
            animation_Gui.thisCanvasGroup.alpha = Mathf.Lerp(1f, 0f, Mathf.SmoothStep(0, 1, t));
            yield return null;
        }

        animation_Gui.thisPanel.SetActive(false);
        ResetAdButtons();
        SetWhichGuiIsOpen(WhichGuiIsOpen.CanQuit);
    }

    /// <summary>
    /// Continues the current run: Score is kept, only the round's consumables are cleared, and the
    /// slice manager plays its revive animation.
    /// </summary>
    public void Revive()
    {
        Consumables = 0;

        sliceManager.ReviveAnimation();

    }


    /*********** LOADING FUNCTIONS ***********/

    private void Loading()
    {
        StopCoroutine("Loading_CR");
        StartCoroutine("Loading_CR");
    }

    /// <summary>
    /// Turns every panel on and, apart from the main menu, sets it invisible for Loading_Delay
    /// seconds. It then restores full alpha and turns all but the main menu off, so later fades
    /// start from alpha 1.
    /// </summary>
    private IEnumerator Loading_CR()
    {
        main_Gui.thisPanel.SetActive(true);
        game_Gui.thisPanel.SetActive(true);
        shop_Gui.thisPanel.SetActive(true);
        gameOver_Gui.thisPanel.SetActive(true);
        tutorial_Gui.thisPanel.SetActive(true);
        animation_Gui.thisPanel.SetActive(true);
        loading_Gui.thisPanel.SetActive(true);

        game_Gui.thisPanel.GetComponent<CanvasGroup>().alpha = 0;
        shop_Gui.thisPanel.GetComponent<CanvasGroup>().alpha = 0;
        gameOver_Gui.thisPanel.GetComponent<CanvasGroup>().alpha = 0;
        tutorial_Gui.thisPanel.GetComponent<CanvasGroup>().alpha = 0;
        animation_Gui.thisPanel.GetComponent<CanvasGroup>().alpha = 0;
        loading_Gui.thisPanel.GetComponent<CanvasGroup>().alpha = 0;


        yield return new WaitForSeconds(loading_Gui.Loading_Delay);


        game_Gui.thisPanel.GetComponent<CanvasGroup>().alpha = 1;
        shop_Gui.thisPanel.GetComponent<CanvasGroup>().alpha = 1;
        gameOver_Gui.thisPanel.GetComponent<CanvasGroup>().alpha = 1;
        tutorial_Gui.thisPanel.GetComponent<CanvasGroup>().alpha = 1;
        animation_Gui.thisPanel.GetComponent<CanvasGroup>().alpha = 1;
        loading_Gui.thisPanel.GetComponent<CanvasGroup>().alpha = 1;

        game_Gui.thisPanel.SetActive(false);
        shop_Gui.thisPanel.SetActive(false);
        gameOver_Gui.thisPanel.SetActive(false);
        tutorial_Gui.thisPanel.SetActive(false);
        animation_Gui.thisPanel.SetActive(false);
        loading_Gui.thisPanel.SetActive(false);
    }


    /*********** BACKBUTTON FROM ANDROID FUNCTIONS ***********/

    public WhichGuiIsOpen whichGuiIsOpen { get; set; }

    private void SetWhichGuiIsOpen(WhichGuiIsOpen guiIsOpen)
    {
        whichGuiIsOpen = guiIsOpen;

    }

    /// <summary>
    /// Only three states act: CanQuit quits, Shop_Gui closes the shop and Tutorial_Gui closes the
    /// tutorial. Every other state ignores the key.
    /// </summary>
    private void Android_BackButton()
    {
        switch (whichGuiIsOpen)
        {
            case WhichGuiIsOpen.Between:
                break;
            case WhichGuiIsOpen.CanQuit:
                Application.Quit();
                break;
            case WhichGuiIsOpen.Pause_Gui:
                break;
            case WhichGuiIsOpen.Game_Gui:
                break;
            case WhichGuiIsOpen.Shop_Gui:
                CloseShop();
                break;
            case WhichGuiIsOpen.Tutorial_Gui:
                CloseTutorial();
                break;
            case WhichGuiIsOpen.RatePopUp_Gui:
                break;
            default:
                break;
        }
    }



    /*********** ADMOB FUNCTIONS ***********/

    public LastPressed_AdButton Last_AdButton { get; set; }

    /// <summary>
    /// Shows or hides both rewarded buttons together. Whether each is usable is controlled
    /// separately through its CanvasGroup.
    /// </summary>
    private void SetState_RewardedButtons(bool state)
    {
        if (state)
        {
            gameOver_Gui.revive_Btn.gameObject.SetActive(true);
            gameOver_Gui.consumables_Btn.gameObject.SetActive(true);
        }
        else
        {
            gameOver_Gui.revive_Btn.gameObject.SetActive(false);
            gameOver_Gui.consumables_Btn.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Undoes RewardedCompleted's greying, so each reward can be used again at the next game over.
    /// </summary>
    public void ResetAdButtons()
    {
        gameOver_Gui.consumables_Btn.GetComponent<CanvasGroup>().interactable = true;
        gameOver_Gui.consumables_Btn.GetComponent<CanvasGroup>().alpha = 1f;

        gameOver_Gui.revive_Btn.GetComponent<CanvasGroup>().interactable = true;
        gameOver_Gui.revive_Btn.GetComponent<CanvasGroup>().alpha = 1f;


    }

    /// <summary>
    /// Once no-ads is bought, the reward is granted immediately without a video. Otherwise the
    /// first network with a ready video is shown, and its completion event reaches
    /// RewardedCompleted. With none ready nothing happens; IsRewardedVideo_Available hides the
    /// buttons in that case.
    /// </summary>
    private void AdLogic()
    {

        if (!PlayerPrefs_Saves.LoadCanShowAds())
        {
            RewardedCompleted();
            return;
        }

        //Chartboost

        if (chartboost_Manager.HasRewardedVideo())
        {
            chartboost_Manager.ShowRewardedVideo();
            return;
        }
        else if (unityAds_Manager.HasRewardedVideo())
        {
            unityAds_Manager.ShowRewardAds();
            return;
        }
    }

    /// <summary>
    /// After a no-ads purchase the buttons always stay visible, because AdLogic grants rewards
    /// without a video. Otherwise they are shown if at least one network has a video ready.
    /// </summary>
    public void IsRewardedVideo_Available()
    {

        if (!PlayerPrefs_Saves.LoadCanShowAds())
        {
            SetState_RewardedButtons(true);
            return;
        }

        //Chartboost
        bool ChartBoost = chartboost_Manager.HasRewardedVideo();
        //UnityAds
        bool UnityAds = unityAds_Manager.HasRewardedVideo();

        if (!ChartBoost && !UnityAds)
        {
            SetState_RewardedButtons(false);

        }
        else if (ChartBoost || UnityAds)
        {
            SetState_RewardedButtons(true);

        }
    }

    /// <summary>
    /// Greys out and disables the button that earned the reward, so each reward works once per game
    /// over. The consumable reward adds finalReward to the saved total; revive continues the run.
    /// Availability is rechecked and PlayerPrefs flushed.
    /// </summary>
    public void RewardedCompleted()
    {

        if (Last_AdButton == LastPressed_AdButton.EarnConsumable)
        {
            gameOver_Gui.consumables_Btn.GetComponent<CanvasGroup>().interactable = false;
            gameOver_Gui.consumables_Btn.GetComponent<CanvasGroup>().alpha = gameOver_Gui.alphaAdButtons;
            PlayerPrefs_Saves.SaveConsumables(gameOver_Gui.finalReward);
        }
        else if (Last_AdButton == LastPressed_AdButton.Revive)
        {
            gameOver_Gui.revive_Btn.GetComponent<CanvasGroup>().interactable = false;
            gameOver_Gui.revive_Btn.GetComponent<CanvasGroup>().alpha = gameOver_Gui.alphaAdButtons;
            Revive();
        }
        IsRewardedVideo_Available();
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Counts game overs and shows an interstitial on every second one. Count 1 shows nothing;
    /// count 2 starts the show and resets to 0. Both networks are asked to preload on every call,
    /// so one is more likely ready when the count is reached.
    /// </summary>
    public void Interstitial_AdLogic()
    {
        if (!PlayerPrefs_Saves.LoadCanShowAds()) { return; }

        int intervalRounds = 2;


        roundsCounter += 1;
        //Prepare Both netmorks
        if (!chartboost_Manager.HasInterstitial())
        {
            chartboost_Manager.CacheIntersitial();
        }
        if (!admob_Manager.HasInterstitial())
        {
            admob_Manager.RequestInterstitial();
        }
        //Cheking and showing 
        if (roundsCounter >= intervalRounds)
        {
            StopCoroutine("ShowInterstitial_CR");
            StartCoroutine("ShowInterstitial_CR");
            roundsCounter = 0;
        }
    }

    /// <summary>
    /// Held only in memory, so the interval starts over each session.
    /// </summary>
    private int roundsCounter = 0;

    private IEnumerator ShowInterstitial_CR()
    {
        //To show Ads properly we let the last frames to finish
        yield return delay;


        bool chartboostHas = chartboost_Manager.HasInterstitial();
        bool admobHas = admob_Manager.HasInterstitial();

        // The Chartboost manager is preferred on every store except Google, with the AdMob manager
        // as the fallback. If neither has an interstitial ready, nothing is shown this time.
        if (chartboostHas && (packagesManager.whichStore != App_Stores.Google))
        {
            chartboost_Manager.ShowInterstitial();
            yield break;
        }
        else if (admobHas)
        {
            admob_Manager.ShowInterstitial();
            yield break;
        }
    }
}
