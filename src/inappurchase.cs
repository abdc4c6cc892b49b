/*
 * Runs a weapon-selection menu that shows one entry of _Player at a time and refreshes its stat
 * bars, name, magazine size and price every frame. Ownership is a PlayerPrefs int keyed by each
 * entry's GameObject name, where 1 means owned, and "Score" holds the currency that purchases
 * spend and rewarded videos add to. Start must run before Play or MainMenu, because it begins the
 * held "MainScene" load whose asyncOperation both of them release. The selected index is also
 * stored under "playerIndex".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using MoreMountains.NiceVibrations;

public class inappurchase : MonoBehaviour
{
    /// <summary>
    /// Serializable so entries can be edited as array elements in the Inspector. The stat fields
    /// are limited to 0..1 because Update feeds them straight into Image.fillAmount.
    /// </summary>
    [Serializable]
    public class Player
    {
        public string name;
        public GameObject playerObject;
        /// <summary>
        /// BuyYes compares this against "Score" and subtracts it when the weapon is bought.
        /// </summary>
        public int price;
        public int NoOfBulletsInMagzine;

        [Header("Stats")]
        [Tooltip("Must be the same of car selector!")]
        [Range(0, 1)]
        public float Accuracy;
        [Tooltip("Must be the same of car selector!")]
        [Range(0, 1)]
        public float Range;
        [Tooltip("Must be the same of car selector!")]
        [Range(0, 1)]
        public float ReloadTime;
        [Tooltip("Must be the same of car selector!")]
        [Range(0, 1)]
        public float FireRate;
    }
    public Transform weaponLerpPos;
    private bool isCamLerp;
    /// <summary>
    /// The size of 2 is only a default, and the serialized Inspector array replaces it. Every
    /// element needs a non-null playerObject, because Start, Update and UnLockAllGuns dereference
    /// it.
    /// </summary>
    public Player[] _Player = new Player[2];
    public static int set = 0;
    /// <summary>
    /// Must lie in 0.._Player.Length-1 when Start runs; after that, next and Bck wrap it at both
    /// ends.
    /// </summary>
    public int playerIndex;
    public Transform playerPosition;
    public GameObject mainCamera;
    private float x;
    private float y;

    public GameObject buy_btn;
    public GameObject xray_icon;
    public GameObject watchVideo_pnl;
    public GameObject purchase_pnl;

    public GameObject setting_pnl;
    public GameObject play;

    public Text score_txt;
    public Text price;
    public Text name_txt;
    public Text NoOfBultMagzine_txt;

    public Image Accuracy_img;
    public Image Range_img;
    public Image ReloadTime_img;
    public Image FireRate_img;

    public Slider music_sldr;
    public Slider soundClick_sldr;
    public AudioSource musicManager;
    public AudioSource soundClick;

    public Button volumeBtn;
    public Sprite[] volumeSprite;

    /// <summary>
    /// Added to "Score" on each completed rewarded video; at the default of 0 a video grants
    /// nothing.
    /// </summary>
    public int watchVideoReward = 0;
    /// <summary>
    /// Set in Start from the first shown weapon. next and Bck move the outgoing weapon back here,
    /// because Update keeps pulling the shown one toward weaponLerpPos.
    /// </summary>
    Vector3 prevPosition;
    int instructionIndex;
    int nextInstructionIndex;
    [Header("Prices")]
    public Text removeAdsPrice_txt;
    public Text UnlockAllGunsPrice_txt;
    public Text UnlockAllLevelsPrice_txt;

    public int removeAdsPrice = 0;
    public int UnlockGunsPrice = 0;
    public int UnlockLevelPrice = 0;

    /// <summary>
    /// Update reloads this from "Score" every frame, and BuyYes subtracts the price from it.
    /// </summary>
    int scorecount;
    AsyncOperation asyncOperation;
    
    /// <summary>
    /// Paired with the unsubscribe in OnDisable, so a disabled menu no longer receives reward
    /// callbacks.
    /// </summary>
    private void OnEnable()
    {
        AdsSequence.onRewardedVideoAdCompletedEvent += AfterWatchVideo;
    }
    private void OnDisable()
    {
        AdsSequence.onRewardedVideoAdCompletedEvent -= AfterWatchVideo;
    }
    void Start()
    {
        // Update's Lerp steps scale with Time.deltaTime, which stays zero while timeScale is 0.
        Time.timeScale = 1;
        MMVibrationManager.iOSInitializeHaptics();                      // required to use Apple's Core Haptics API
        isCamLerp = true;
        buy_btn.SetActive(false);
        xray_icon.SetActive(false);
        watchVideo_pnl.SetActive(false);
        purchase_pnl.SetActive(false);
        setting_pnl.SetActive(false);
        play.SetActive(true);
        
        // GetInt returns 0 for a missing key, so a fresh install gets 1000, and the flag stops the
        // bonus from being granted again.
        if (PlayerPrefs.GetInt("StartBonus") == 0)
        {
            PlayerPrefs.SetInt("Score", 1000);
            PlayerPrefs.SetInt("StartBonus", 1);
           
        }
 
        // Hides every weapon, then shows only the selected one below.
        for (int i = 0; i < _Player.Length; i++)
        {
            _Player[i].playerObject.SetActive(false);        
        }

        scorecount = PlayerPrefs.GetInt("Score");
        score_txt.text = "$:" + scorecount.ToString();

        _Player[playerIndex].playerObject.SetActive(true);
        price.text = _Player[playerIndex].price.ToString();

        // The first entry is always marked as owned, so at least one weapon can be played.
        PlayerPrefs.SetInt(_Player[0].playerObject.name, 1);
        PlayerPrefs.SetInt("playerIndex", playerIndex);

        prevPosition = _Player[playerIndex].playerObject.transform.position;
        removeAdsPrice_txt.text = "Rs " + removeAdsPrice.ToString();
        UnlockAllGunsPrice_txt.text = "Rs " + UnlockGunsPrice.ToString();
        UnlockAllLevelsPrice_txt.text = "Rs " + UnlockLevelPrice.ToString();
        StartCoroutine(LoadNextScene());
    }

    void Update()
    {
        scorecount = PlayerPrefs.GetInt("Score");
        score_txt.text = "$: " + scorecount.ToString();

        // Only 0 and 1 switch the buttons; any other stored value leaves them as they were.
        if (PlayerPrefs.GetInt(_Player[playerIndex].playerObject.name) == 0)
        {
            buy_btn.SetActive(true);
            play.SetActive(false);
            price.gameObject.SetActive(true);
        }
        if (PlayerPrefs.GetInt(_Player[playerIndex].playerObject.name) == 1)
        {
            buy_btn.SetActive(false);
            play.SetActive(true);
            price.gameObject.SetActive(false);
        }

        // Eases each bar toward its stat value. At 60 fps, t is about 0.067, so a bar going from 0
        // toward 0.8 reaches about 0.053 after one frame and closes about 6.7% of the remaining
        // gap each frame after that.
        Accuracy_img.fillAmount = Mathf.Lerp(Accuracy_img.fillAmount, _Player[playerIndex].Accuracy, 4 * Time.deltaTime);
        Range_img.fillAmount = Mathf.Lerp(Range_img.fillAmount, _Player[playerIndex].Range, 4 * Time.deltaTime);
        ReloadTime_img.fillAmount = Mathf.Lerp(ReloadTime_img.fillAmount, _Player[playerIndex].ReloadTime, 4 * Time.deltaTime);
        FireRate_img.fillAmount = Mathf.Lerp(FireRate_img.fillAmount, _Player[playerIndex].FireRate, 4 * Time.deltaTime);

        NoOfBultMagzine_txt.text = _Player[playerIndex].NoOfBulletsInMagzine.ToString();
        name_txt.text = _Player[playerIndex].name;
        price.text = "$: " + _Player[playerIndex].price.ToString();

        // Uses the same easing at rate 5, so a weapon shown by next or Bck glides from
        // prevPosition to weaponLerpPos.
        _Player[playerIndex].playerObject.transform.position = Vector3.Lerp(_Player[playerIndex].playerObject.transform.position, weaponLerpPos.position, Time.deltaTime * 5f);

        // Slider values are applied every frame, so the volumes always follow the sliders.
        musicManager.volume = music_sldr.value;
        soundClick.volume = soundClick_sldr.value;
    }
    
    /// <summary>
    /// The scene is loaded but held from activating until Play sets allowSceneActivation back to
    /// true; a held load holds back every later one, so MainMenu lets it through first too.
    /// </summary>
    private IEnumerator LoadNextScene()
    {
        asyncOperation = SceneManager.LoadSceneAsync("MainScene");
        // Keeps the loaded scene inactive until Play or MainMenu sets this to true.
        asyncOperation.allowSceneActivation = false;

        yield return null;
    }

    public void Play()
    {
        asyncOperation.allowSceneActivation = true;
        PlayerPrefs.SetInt("playerIndex", playerIndex);
    }

    public void MainMenu()
    {
        asyncOperation.allowSceneActivation = true;
        SceneManager.LoadScene("LevelSelection");
    }

    public void next()
    {
        // Moves the outgoing weapon back before the index changes, so the next time it is shown it
        // glides in again.
        _Player[playerIndex].playerObject.transform.position = prevPosition;
        playerIndex++;
        if (playerIndex < _Player.Length)
        {
            _Player[playerIndex].playerObject.SetActive(true);
            _Player[playerIndex - 1].playerObject.SetActive(false);
            PlayerPrefs.SetInt("playerIndex", playerIndex);
           
        }
        else
        {          
            // Wraps from the last entry to the first; this branch leaves the stored "playerIndex"
            // as it was.
            playerIndex = 0;
            _Player[playerIndex].playerObject.SetActive(true);
            _Player[_Player.Length - 1].playerObject.SetActive(false);
        }
        
        // The icon is shown for every entry except index 0.
        if (playerIndex != 0)
        {
            xray_icon.SetActive(true);                   
        }
        else
        {
            xray_icon.SetActive(false);
        }
    }

    public void Bck()
    {
        _Player[playerIndex].playerObject.transform.position = prevPosition;
        playerIndex--;
        if (playerIndex >= 0)
        {          
            _Player[playerIndex].playerObject.SetActive(true);
            _Player[playerIndex + 1].playerObject.SetActive(false);
            PlayerPrefs.SetInt("playerIndex", playerIndex);
        }
        else
        {       
           // Wraps from the first entry to the last, mirroring next.
           playerIndex = _Player.Length - 1;
            _Player[0].playerObject.SetActive(false);
            _Player[playerIndex].playerObject.SetActive(true);
        }

        if (playerIndex != 0)
        {
            xray_icon.SetActive(true);
        }
        else
        {
            xray_icon.SetActive(false);
        }
    }

    public void BuyYes()
    {
        // Example: with Score 1000 and price 600, the entry is marked owned and Score becomes 400.
        // The subtraction uses scorecount, which Update loaded from the same key.
        if (_Player[playerIndex].price <= PlayerPrefs.GetInt("Score"))
        {
            TriggerSuccess();
            PlayerPrefs.SetInt(_Player[playerIndex].playerObject.name, 1);
            PlayerPrefs.SetInt("Score", scorecount - _Player[playerIndex].price);
        }
        else
        {   // do this if player do not have enough score
            watchVideo_pnl.SetActive(true);
            TriggerWarning();
        }
    }

    public void WatchVideoYes()
    {
        // Coins are not granted here. They arrive through AfterWatchVideo when the completion
        // event fires.
        AdsSequence.instance.ShowRewardedAds(3);
        watchVideo_pnl.SetActive(false);
    }

    public void Volume()
    {
        // Switches the global listener between silent and full volume. Sprite 0 marks muted and
        // sprite 1 marks on, so volumeSprite needs at least two entries.
        if (AudioListener.volume > 0)
        {
            AudioListener.volume = 0;
            volumeBtn.image.sprite = volumeSprite[0];
        }
        else
        {
            AudioListener.volume = 1;
            volumeBtn.image.sprite = volumeSprite[1];
        }
    }

    public void AfterWatchVideo()
    {
        // Reads the stored value rather than scorecount, so the reward is added to the latest
        // total.
        int coinTemp = PlayerPrefs.GetInt("Score");
        coinTemp = coinTemp + watchVideoReward;
        PlayerPrefs.SetInt("Score", coinTemp);
        watchVideo_pnl.SetActive(false);
    }

    public void RateUs()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.examplestudio.fantasy.animal.sniper.hunter.shooter");
    }

    public void MoreGames()
    {
        Application.OpenURL("https://play.google.com/store/apps/developer?id=Example+Studio");
    }

    public void ExitGame()
    {
        Application.Quit();
    }

    public void UnLockAllGuns()
    {
        // Marks every entry as owned; Update hides the buy button on the next frame.
        for (int i = 0; i < _Player.Length; i++)
        {
            PlayerPrefs.SetInt(_Player[i].playerObject.name, 1);
        }
    }
    /// <summary>
    /// Virtual so a subclass can replace the haptic feedback for a successful purchase.
    /// </summary>
    public virtual void TriggerSuccess()
    {
        MMVibrationManager.Haptic(HapticTypes.Success);
    }

    public virtual void TriggerWarning()
    {
        MMVibrationManager.Haptic(HapticTypes.Warning);
    }
}
