/*
 * Runs a shop-style screen where the player can activate two temporary artifacts, 71 and 72,
 * either by spending SpaceEssence or by watching a reward video once per day. Awake resolves the
 * UI children and wires the buttons, OnInit blocks player input and loads the balance and each
 * artifact's level, ad day and activation flag from ES3, then draws them. Each activation handler
 * checks the cached state, saves the changed keys and redraws that artifact's widgets with the
 * same visibility rules OnInit uses. DestroyEvent undoes the input block that OnInit set.
 */
using System;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine;
using UnityEngine.UI;

public class TemporaryArtifactView : BaseView
{
    /// <summary>
    /// UI references are all resolved by child path in Awake, so renaming a node in the prefab
    /// leaves the matching field null.
    /// </summary>
    Text coin;        
    Button backbtn;
    Text artifact71lv;
    Text artifact71current;
    Button artifact71btn;
    Text artifact71price;
    Button artifact71adbtn;
    GameObject artifact71redpoint;
    GameObject artifact71admask;
    GameObject artifact71actived;

    Text artifact72lv;
    Text artifact72current;
    Button artifact72btn;
    Button artifact72adbtn;
    GameObject artifact72redpoint;

    GameObject artifact72admask;
    Text artifact72price;
    GameObject artifact72actived;

    /// <summary>
    /// Both artifacts share this cost, and the price labels compare the cached balance against it
    /// to pick their colour.
    /// </summary>
    int artifactActivePrice = 1200;

    /// <summary>
    /// Cached copies of saved values: they are read in OnInit and written back to ES3 whenever a
    /// handler changes them.
    /// </summary>
    int spaceEssence;
    int artifact71Lv;
    /// <summary>
    /// Holds the DateTime.DayOfYear of the last rewarded ad, so a match with today's value means
    /// the free activation is used up.
    /// </summary>
    int artifact71Ad;
    bool artifact71Actived;

    int artifact72Lv;
    int artifact72Ad;
    bool artifact72Actived;

    void Awake()
    {
        coin = GetChildComponent<Text>("top/coin/coinvalue");        
        backbtn = GetChildComponent<Button>("top/backbtn");
        backbtn.onClick.AddListener(()=> {
            Destroy(true);
        });

        artifact71lv = GetChildComponent<Text>("bottom/artifact71/text/lv");
        artifact71current = GetChildComponent<Text>("bottom/artifact71/text/current");
        artifact71btn = GetChildComponent<Button>("bottom/artifact71/buybtn");
        artifact71btn.onClick.AddListener(()=> {
            ActiveArtifact71();
        });
        // The price label is found under the buy button's own object, not by a path from the view
        // root.
        artifact71price = GetChildComponent<Text>("value",artifact71btn.gameObject);

        artifact71adbtn = GetChildComponent<Button>("bottom/artifact71/adbtn");
        artifact71adbtn.onClick.AddListener(()=> {
            AdActiveArtifact71();
        });
        // The red point is a child of the ad button, so it is hidden whenever the ad button is
        // hidden, whatever its own active flag.
        artifact71redpoint = GetChild("redpoint",artifact71adbtn.gameObject);
        artifact71admask = GetChild("bottom/artifact71/admask");
        artifact71actived = GetChild("bottom/artifact71/actived");

        artifact72lv = GetChildComponent<Text>("bottom/artifact72/text/lv");
        artifact72current = GetChildComponent<Text>("bottom/artifact72/text/current");
        artifact72btn = GetChildComponent<Button>("bottom/artifact72/buybtn");
        artifact72btn.onClick.AddListener(()=> {
            ActiveArtifact72();
        });
        artifact72price = GetChildComponent<Text>("value",artifact72btn.gameObject);
        artifact72adbtn = GetChildComponent<Button>("bottom/artifact72/adbtn");
        artifact72adbtn.onClick.AddListener(()=> {
            AdActiveArtifact72();
        });
        artifact72redpoint = GetChild("redpoint",artifact72adbtn.gameObject);
        artifact72admask = GetChild("bottom/artifact72/admask");
        artifact72actived = GetChild("bottom/artifact72/actived");

        doTweenId = "temporaryartifact";
    }
    /// <summary>
    /// Registers the view's action under the class name of TemporaryArtifactViewAction.
    /// </summary>
    protected override void ViewBind()
    {
        base.ViewBind();
        RegisterAction(typeof(TemporaryArtifactViewAction).Name);        
    }
    /// <summary>
    /// Blocks input and stops the player controller before loading state, so the character cannot
    /// move while the screen is open; DestroyEvent reverses both.
    /// </summary>
    protected override void OnInit()
    {
        InputManager.InputBlock = true;
        // Sets the movement input to zero so any direction held when the view opened does not keep
        // the player moving.
        MMSingleton<InputManager>.Instance.SetMovement(Vector2.zero);    
        ColonyManager.Instance.Player.Controller.FreeMovement = false;
        
        spaceEssence = ES3.Load<int>("SpaceEssence");
        
        artifact71Lv = ES3.Load<int>("TemporaryArtifact71Lv");
        artifact71Ad = ES3.Load<int>("TemporaryArtifact71Ad");
        artifact71Actived = ES3.Load<bool>("TemporaryArtifact71Actived");

        artifact72Lv = ES3.Load<int>("TemporaryArtifact72Lv");
        artifact72Ad = ES3.Load<int>("TemporaryArtifact72Ad");
        artifact72Actived = ES3.Load<bool>("TemporaryArtifact72Actived");

        coin.text = spaceEssence.ToString();
        artifact71lv.text = "Lv."+artifact71Lv;
        artifact71current.text = $"当前{artifact71Lv}颗电球";
        artifact71btn.gameObject.SetActive(!artifact71Actived);
        // With 1200 as the price, a balance of 1200 uses the Enough colour and 1199 uses
        // NotEnough.
        artifact71price.color = spaceEssence >= artifactActivePrice ? UIConstants.Color_UI_SpaceEssence_Enough : UIConstants.Color_UI_SpaceEssence_NotEnough;
        // The ad button shows only while the artifact is inactive and no ad was watched today; for
        // example, with an ad day of 45 and today also day 45, it is hidden and the ad mask on the
        // next line is shown instead.
        artifact71adbtn.gameObject.SetActive(!artifact71Actived && artifact71Ad != DateTime.Now.DayOfYear);
        artifact71redpoint.gameObject.SetActive(artifact71Ad != DateTime.Now.DayOfYear);
        artifact71admask.SetActive(!artifact71Actived && artifact71Ad == DateTime.Now.DayOfYear);
        artifact71actived.SetActive(artifact71Actived);

        artifact72lv.text = "Lv."+artifact72Lv;
        artifact72current.text = $"当前{artifact72Lv}面护盾";
        artifact72btn.gameObject.SetActive(!artifact72Actived);
        artifact72price.color = spaceEssence >= artifactActivePrice ? UIConstants.Color_UI_SpaceEssence_Enough : UIConstants.Color_UI_SpaceEssence_NotEnough;
        artifact72adbtn.gameObject.SetActive(!artifact72Actived && artifact72Ad != DateTime.Now.DayOfYear);
        artifact72redpoint.gameObject.SetActive(artifact72Ad != DateTime.Now.DayOfYear);
        artifact72admask.SetActive(!artifact72Actived && artifact72Ad == DateTime.Now.DayOfYear);
        artifact72actived.SetActive(artifact72Actived);
    }

    /// <summary>
    /// Stores a new balance and recolours both price labels, without changing which buttons are
    /// visible.
    /// </summary>
    public void UpdateCoin(int spaceEssence)
    {

        this.spaceEssence = spaceEssence;

        coin.text = spaceEssence.ToString();
        artifact71price.color = spaceEssence >= artifactActivePrice ? UIConstants.Color_UI_SpaceEssence_Enough : UIConstants.Color_UI_SpaceEssence_NotEnough;
        artifact72price.color = spaceEssence >= artifactActivePrice ? UIConstants.Color_UI_SpaceEssence_Enough : UIConstants.Color_UI_SpaceEssence_NotEnough;
    }

    /// <summary>
    /// Paid activation: the click sound plays first, so it plays even when the call returns early
    /// because the artifact is already active.
    /// </summary>
    public void ActiveArtifact71()
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click,false);
        if(artifact71Actived)
        {
            return;
        }
        // Spends the price and saves both the new balance and the flag; for example, a balance of
        // 1500 becomes 300, and the redraw below turns this price label to NotEnough.
        if(spaceEssence >= artifactActivePrice)
        {
            spaceEssence -= artifactActivePrice;
            ES3.Save<int>("SpaceEssence",spaceEssence);

            artifact71Actived = true;
            ES3.Save<bool>("TemporaryArtifact71Actived",artifact71Actived);

            coin.text = spaceEssence.ToString();
            artifact71btn.gameObject.SetActive(!artifact71Actived);
            artifact71price.color = spaceEssence >= artifactActivePrice ? UIConstants.Color_UI_SpaceEssence_Enough : UIConstants.Color_UI_SpaceEssence_NotEnough;
            artifact71adbtn.gameObject.SetActive(!artifact71Actived && artifact71Ad != DateTime.Now.DayOfYear);
            artifact71redpoint.gameObject.SetActive(artifact71Ad != DateTime.Now.DayOfYear);
            artifact71admask.SetActive(!artifact71Actived && artifact71Ad == DateTime.Now.DayOfYear);
            artifact71actived.SetActive(artifact71Actived);

            // Activating an artifact also calls ArtifactObserver.UnlockWiki with its number, in
            // both the paid and the ad path.
            ArtifactObserver.UnlockWiki(71);   

            // Sends the new balance through UINotify as UIEvent.UpdateCoin, but only on the paid
            // path, because the ad path spends nothing.
            Singleton<UINotify>.Get().SendNotification(UIEvent.UpdateCoin, spaceEssence);
        }
        else
        {
            // When the balance is short, the free-essence view opens instead and nothing is saved.
            Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_FreeSpaceEssence);   
        }
    }

    /// <summary>
    /// Free activation: it is refused when the artifact is already active or an ad was already used
    /// today.
    /// </summary>
    public void AdActiveArtifact71()
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click,false);
        if(artifact71Actived)
        {
            return;
        }
        if(artifact71Ad == DateTime.Now.DayOfYear)
        {
            return;
        }
        // All state changes happen inside the callback passed to PlayRewardVideo, so nothing is
        // saved or redrawn unless that callback runs.
        AdManager.Get().PlayRewardVideo(()=>{
            // Records today's day of year before the redraw, so the ad button hides and the mask
            // rule is checked against the new value.
            artifact71Ad = DateTime.Now.DayOfYear;
            ES3.Save<int>("TemporaryArtifact71Ad",artifact71Ad);

            artifact71Actived = true;
            ES3.Save<bool>("TemporaryArtifact71Actived",artifact71Actived);

            artifact71btn.gameObject.SetActive(!artifact71Actived);
            artifact71price.color = spaceEssence >= artifactActivePrice ? UIConstants.Color_UI_SpaceEssence_Enough : UIConstants.Color_UI_SpaceEssence_NotEnough;
            artifact71adbtn.gameObject.SetActive(!artifact71Actived && artifact71Ad != DateTime.Now.DayOfYear);
            artifact71redpoint.gameObject.SetActive(artifact71Ad != DateTime.Now.DayOfYear);
            artifact71admask.SetActive(!artifact71Actived && artifact71Ad == DateTime.Now.DayOfYear);
            artifact71actived.SetActive(artifact71Actived);
            ArtifactObserver.UnlockWiki(71);  
        });
    }

    /// <summary>
    /// Same flow as ActiveArtifact71, using the 72 fields and save keys.
    /// </summary>
    public void ActiveArtifact72()
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click,false);
        if(artifact72Actived)
        {
            return;
        }
        if(spaceEssence >= artifactActivePrice)
        {
            spaceEssence -= artifactActivePrice;
            ES3.Save<int>("SpaceEssence",spaceEssence);

            artifact72Actived = true;
            ES3.Save<bool>("TemporaryArtifact72Actived",artifact72Actived);

            coin.text = spaceEssence.ToString();
            artifact72btn.gameObject.SetActive(!artifact72Actived);
            artifact72price.color = spaceEssence >= artifactActivePrice ? UIConstants.Color_UI_SpaceEssence_Enough : UIConstants.Color_UI_SpaceEssence_NotEnough;
            artifact72adbtn.gameObject.SetActive(!artifact72Actived && artifact72Ad != DateTime.Now.DayOfYear);
            artifact72redpoint.gameObject.SetActive(artifact72Ad != DateTime.Now.DayOfYear);
            artifact72admask.SetActive(!artifact72Actived && artifact72Ad == DateTime.Now.DayOfYear);
            artifact72actived.SetActive(artifact72Actived);

            ArtifactObserver.UnlockWiki(72);  

            Singleton<UINotify>.Get().SendNotification(UIEvent.UpdateCoin, spaceEssence);
        }
        else
        {
            Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_FreeSpaceEssence);   
        }
    }

    /// <summary>
    /// Same flow as AdActiveArtifact71, using the 72 fields and save keys.
    /// </summary>
    public void AdActiveArtifact72()
    {
        SoundManager.Instance.PlaySound(Audio_Type_Enum.Audio_Type_UI_Click,false);
        if(artifact72Actived)
        {
            return;
        }
        if(artifact72Ad == DateTime.Now.DayOfYear)
        {
            return;
        }
        AdManager.Get().PlayRewardVideo(()=>{
            artifact72Ad = DateTime.Now.DayOfYear;
            ES3.Save<int>("TemporaryArtifact72Ad",artifact72Ad);

            artifact72Actived = true;
            ES3.Save<bool>("TemporaryArtifact72Actived",artifact72Actived);

            artifact72btn.gameObject.SetActive(!artifact72Actived);
            artifact72price.color = spaceEssence >= artifactActivePrice ? UIConstants.Color_UI_SpaceEssence_Enough : UIConstants.Color_UI_SpaceEssence_NotEnough;
            artifact72adbtn.gameObject.SetActive(!artifact72Actived && artifact72Ad != DateTime.Now.DayOfYear);
            artifact72redpoint.gameObject.SetActive(artifact72Ad != DateTime.Now.DayOfYear);
            artifact72admask.SetActive(!artifact72Actived && artifact72Ad == DateTime.Now.DayOfYear);
            artifact72actived.SetActive(artifact72Actived);
            ArtifactObserver.UnlockWiki(72);  
        });
    }



    /// <summary>
    /// Clears the input block and restores free movement after the base teardown, matching what
    /// OnInit turned off.
    /// </summary>
    protected override void DestroyEvent(bool isPushInPool = true)
    {
        base.DestroyEvent(isPushInPool);
        InputManager.InputBlock = false;
        ColonyManager.Instance.Player.Controller.FreeMovement = true;
    }
}
