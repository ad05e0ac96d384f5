// The options' and the main menu's labels with their fonts per language, and the music and ambience of the play
// scenes, as the editor's scene files hold them (host; no Unity counterpart). Labels are localized texts with a
// FontSwapper (Fonts/*: a LanguageFontDataAsset per script); music clips are blank assets with a length (Audio/*).
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host
{
    public static partial class GameScenes
    {
        // The main menu's buttons (start, load, options, credits, quit), a label each.
        static void MenuLabels(params Button[] buttons)
        {
            string[] keys = { "UI/NEWGAME", "UI/LOADGAME", "UI/OPTIONS", "UI/CREDITS", "UI/QUITGAME" };
            for (int i = 0; i < keys.Length; i++)
            {
                Label(buttons[i].name.Replace("Button", "Label"), buttons[i].transform, keys[i]);
            }
        }

        // The options menu: its title and a label per row, the tip that names the language, whole-number volume sliders.
        static void OptionsLabels(OptionsMenu options)
        {
            Label("OptionsTitle", options.transform, "UI/OPTIONS");
            foreach (string row in new[] { "MasterVolume", "MusicVolume", "SFXVolume", "Resolution", "ScreenMode", "MirrorGrid", "ConfineCursor",
                "VSync", "Difficulty", "GridStyle", "TileFill", "Language" })
            {
                Label(row + "Label", options.transform, "UI/" + row.ToUpperInvariant());
            }
            Label("ApplyLabel", Get<Button>(options, "applyResolution").transform, "UI/APPLY");
            Label("CloseLabel", Get<Button>(options, "closeButton").transform, "UI/CLOSE");
            Set(Get<TipElement>(options, "changeLanguageTip"), "key", "UI/LANGUAGENAME");
            foreach (string slider in new[] { "soundVolumeSlider", "musicVolumeSlider", "sfxVolumeSlider" })
            {
                Get<Slider>(options, slider).wholeNumbers = true;
            }
        }

        static TextLocalizer Label(string name, Transform parent, string key)
        {
            GameObject go = Ui(name, parent, false);
            TextMeshProUGUI text = go.AddComponent<TextMeshProUGUI>();
            TextLocalizer label = Add<TextLocalizer>(go, "textComponent", text, "key", key);
            Add<FontSwapper>(go, "textComponent", text, "defaultData", Load<LanguageFontDataAsset>("Fonts/Default"),
                "chineseData", Load<LanguageFontDataAsset>("Fonts/Chinese"), "japaneseData", Load<LanguageFontDataAsset>("Fonts/Japanese"),
                "russianData", Load<LanguageFontDataAsset>("Fonts/Russian"));
            go.SetActive(true);
            return label;
        }

        // A scene's MusicSetter: the scene's clip, looped.
        static void Music(Transform scene, string clip, bool playFromStart = false)
        {
            Add<MusicSetter>(Go("MusicSetter", scene), "musicClip", Load<AudioClip>(clip), "playFromStart", playFromStart);
        }

        // The village: its theme from the start, and its ambience looping and fading up to the effects volume, with a
        // bird's call now and then.
        static void SoundInVillage(Transform village)
        {
            Music(village, "Audio/Music_Village", true);
            GameObject go = Go("Ambience", village, false);
            AudioSource source = go.AddComponent<AudioSource>();
            source.clip = Load<AudioClip>("Audio/Ambience_Village");
            Add<SFXBehaviour>(go, "audioSource", source);
            Add<AmbienceSetter>(go, "audioSource", source, "randomClips", new[] { Load<AudioClip>("Audio/Ambience_Bird") });
            go.SetActive(true);
        }
    }
}
