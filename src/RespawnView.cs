/*
 * Revive prompt with three choices: give up, which opens the defeat view; watch a rewarded ad; or
 * pay Price_Respawn in the saved SpaceEssence currency. OnInit loads the balance with ES3, and
 * UpdateCoin can replace it. Ad revives use GameManager's remaining count, while this view's
 * AdRespawnTimes holds the maximum shown next to it.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using MoreMountains.Feedbacks;

public class RespawnView : BaseView
{
    private Text coin;
    private Button cancelbtn;
    private Button adrespawnbtn;
    private Text adrespawncount;
    private Button respawnbtn;
    private Text respawnbtntext;
    /// <summary>
    /// Cached balance, written back with ES3 only on a paid revive.
    /// </summary>
    private int SpaceEssence;
    /// <summary>
    /// Maximum number of ad revives, not the remaining count kept by GameManager.
    /// </summary>
    private int AdRespawnTimes;

    private void Awake()
    {
        #region 生成组件并添加监听器

        coin = this.GetChildComponent<Text>("topright/coin/coinvalue", false);

        cancelbtn = this.GetChildComponent<Button>("bottom/cancelbtn", false);
        cancelbtn.onClick.AddListener(() =>
        {
            this.Cancel();
        });

        adrespawnbtn = this.GetChildComponent<Button>("bottom/adrespawnbtn", false);
        adrespawnbtn.onClick.AddListener(() =>
        {
            this.RespawnByAd();
        });
        adrespawncount = this.GetChildComponent<Text>("num", adrespawnbtn.gameObject, true);

        respawnbtn = this.GetChildComponent<Button>("bottom/respawnbtn", false);
        respawnbtn.onClick.AddListener(() =>
        {
            this.RespawnBySpaceEssence();
        });
        respawnbtntext = this.GetChildComponent<Text>("text", respawnbtn.gameObject, true);

        #endregion

        doTweenId = "respawn";

        // The native ad is requested once per component instance, because Awake runs only once.
        SingletonMonoBehaviour<AdManager>.Get().PlayNative();
    }

    protected override void ViewBind()
    {
        base.ViewBind();
        // Registers the RespawnViewAction handler by its type name.
        RegisterAction(typeof(RespawnViewAction).Name);
    }

    /// <summary>
    /// Replaces the cached balance and its label without saving anything.
    /// </summary>
    public void UpdateCoin(int coin)
    {
        SpaceEssence = coin;
        this.coin.text = SpaceEssence.ToString();
    }

    protected override void OnInit()
    {
        base.OnInit();
        SpaceEssence = ES3.Load<int>("SpaceEssence");
        // Product of the value stored under key Datas.AdventureLv[3] and Buff_Additional[3]: for
        // example, 2 and 1 give a maximum of 2.
        AdRespawnTimes = ES3.Load<int>(Datas.AdventureLv[3]) * GameConstants.Buff_Additional[3];
        coin.text = SpaceEssence.ToString();

        // The ad button is hidden once no ad revives remain.
        adrespawnbtn.gameObject.SetActive(GameManager.Instance.AdRespawnTimes > 0);
        // Shown as remaining / maximum, for example (1 / 2).
        adrespawncount.text = string.Format("次数({0} / {1})", GameManager.Instance.AdRespawnTimes, AdRespawnTimes);
    }

    void Cancel()
    {

        MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click, false);

        Destroy();
        Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_Defeat);//创建失败界面

    }

    void RespawnByAd()
    {
        MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click, false);

        // All of the effects below run only inside the reward callback.
        SingletonMonoBehaviour<AdManager>.Get().PlayRewardVideo(() =>
        {
            // Decrements GameManager's remaining count, not this view's maximum.
            GameManager.Instance.AdRespawnTimes--;

            GameManager.Instance.AdPlayTimes++;

            adrespawncount.text = string.Format("次数({0} / {1})", GameManager.Instance.AdRespawnTimes, AdRespawnTimes);

            Destroy();

            // The view is closed before the player respawns.
            LevelManager.Instance.Respawn();

        });
    }

    void RespawnBySpaceEssence()
    {
        MMPersistentSingleton<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click, false);

        // Reviving costs Price_Respawn. The new balance is saved before respawning. If the balance is
        // short, the free-currency view opens instead.
        if (SpaceEssence >= GameConstants.Price_Respawn)
        {
            // The check above allows an exact balance, which ends at 0, so the balance cannot go
            // negative here.
            SpaceEssence -= GameConstants.Price_Respawn;
            ES3.Save("SpaceEssence", SpaceEssence);
            coin.text = SpaceEssence.ToString();

            Destroy();

            LevelManager.Instance.Respawn();

        }
        else
        {
            // This view is not destroyed here.
            Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_FreeSpaceEssence);
        }

    }
}
