using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The settings popup, shown over the pause popup on PauseUI.SHOW_SETTING_MENU. Its first toggle
/// switches the music, its second the sound effects: each is stored in GameData and applied at once.
/// </summary>
public class SettingsUI : PopupBase
{
    // override initialize events
    protected override void InitializeEvents()
    {
        PauseUI.SHOW_SETTING_MENU += ShowPopup;

        toggles[0].onValueChanged.AddListener(OnMusicChangedHandler);
        toggles[1].onValueChanged.AddListener(OnSfxChangedHandler);
    }

    private void ShowPopup()
    {
        toggles[0].isOn = GameData.Instance.IsSoundOn;
        toggles[1].isOn = GameData.Instance.IsSfxOn;

        Show();
    }

    private void OnMusicChangedHandler(bool on)
    {
        GameData.Instance.IsSoundOn = on;
        SoundManager.Instance.PlayBackgroundMusic(on);
    }

    private void OnSfxChangedHandler(bool on)
    {
        GameData.Instance.IsSfxOn = on;
        SFXManager.Instance.PlayBackgroundMusic(on);
    }

    // close button
    public void HideUI()
    {
        SFXManager.Instance.PlaySoundTap();

        Hide();
    }

    protected override void RemoveEvents()
    {
        base.RemoveEvents();

        PauseUI.SHOW_SETTING_MENU -= ShowPopup;

        toggles[0].onValueChanged.RemoveListener(OnMusicChangedHandler);
        toggles[1].onValueChanged.RemoveListener(OnSfxChangedHandler);
    }
}
