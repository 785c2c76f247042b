// Stand-in for the ad SDKs behind AdManager (the channel SDKs can't be had): the scene's ad
// manager shows no ad. The channel comes from the setting GAME_AD_CHANNEL (a ChannelType member
// name, default ChannelType_Nothing); a reward video reports itself watched at once. Like an SDK
// manager placed in the boot scene, it stays across scene loads.
using System;
using UnityEngine;

public class AdManager : SingletonMonoBehaviour<AdManager>
{
    public const string ChannelSetting = "GAME_AD_CHANNEL";

    public ChannelType CurrentChannel = ChannelFromSetting();

    protected override void Awake()
    {
        base.Awake();
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>Reads GAME_AD_CHANNEL; an empty or unknown value gives ChannelType_Nothing.</summary>
    public static ChannelType ChannelFromSetting()
    {
        string value = Environment.GetEnvironmentVariable(ChannelSetting);
        if (!string.IsNullOrEmpty(value) && Enum.TryParse(value.Trim(), out ChannelType channel) && Enum.IsDefined(typeof(ChannelType), channel))
        {
            return channel;
        }
        return ChannelType.ChannelType_Nothing;
    }

    /// <summary>No video is shown: the reward is granted straight away.</summary>
    public void PlayRewardVideo(Action callback)
    {
        callback?.Invoke();
    }

    public void PlayNative() { }

    public void PlayFullScreenVideo() { }

    public void MoreGames() { }
}
