using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// What the Unity player does: loads the first scene, runs the frames and passes on the player's
/// input. The scenes' objects are built by Scenes when SceneManager loads them.
/// </summary>
public static class Host
{
    /// <summary>
    /// Loads "story", or "game" when the world-one tutorial is completed, and runs its first frame
    /// (the load happens at the end of a frame, the scene's Starts in the next one).
    /// </summary>
    public static void Start()
    {
        SceneManager.sceneLoaded += Scenes.Build;
        GameData.Instance.Initialize();
        SceneManager.LoadScene(GameData.Instance.IsWorldOneTutorialCompleted ? "game" : "story");
        Engine.Step();
        Engine.Step();
    }

    /// <summary>
    /// Runs one typed command and returns what the player gets to read.
    /// </summary>
    public static string Execute(string command)
    {
        string[] words = command.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return null;
        }
        string rest = words.Length > 1 ? words[1].Trim() : string.Empty;
        switch (words[0])
        {
            case "wait":
                Engine.Run(float.Parse(rest, CultureInfo.InvariantCulture));
                return null;
            case "click":
                return Click(rest);
            case "tap":
                string[] xy = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                Engine.Tap(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
                Engine.Step();
                return null;
            case "look":
                return Look();
            default:
                return "unknown command: " + words[0];
        }
    }

    static string Click(string name)
    {
        Selectable control = Engine.Objects
            .Where(g => g.name == name && g.activeInHierarchy)
            .Select(g => g.GetComponent<Selectable>())
            .FirstOrDefault(b => b != null);
        if (control == null)
        {
            return "no button " + name + " on screen";
        }
        if (!control.enabled || !control.interactable)
        {
            return name + " can't be pressed now";
        }
        try
        {
            if (control is Toggle toggle)
            {
                toggle.isOn = !toggle.isOn;
            }
            else
            {
                ((Button)control).onClick.Invoke();
            }
        }
        catch (Exception e)
        {
            // as Unity does: the listener's exception goes to the console, the game goes on
            Debug.LogException(e);
        }
        Engine.Step();
        return null;
    }

    /// <summary>
    /// The active objects that show something, with their texts, sprites and animations, then the music
    /// and the sound effects.
    /// </summary>
    public static string Look()
    {
        StringBuilder text = new StringBuilder();
        foreach (GameObject g in Engine.Objects.Where(o => o.activeInHierarchy))
        {
            StringBuilder line = new StringBuilder();
            Text label = g.GetComponent<Text>();
            if (label != null && label.enabled && !string.IsNullOrEmpty(label.text))
            {
                line.Append(" \"" + label.text + "\"");
            }
            TextMesh mesh = g.GetComponent<TextMesh>();
            if (mesh != null && !string.IsNullOrEmpty(mesh.text))
            {
                line.Append(" \"" + mesh.text + "\"");
            }
            Image image = g.GetComponent<Image>();
            if (image != null && image.enabled && image.sprite != null)
            {
                line.Append(" [" + image.sprite.name + "]");
            }
            SpriteRenderer sprite = g.GetComponent<SpriteRenderer>();
            if (sprite != null && sprite.enabled && sprite.sprite != null)
            {
                line.Append(" [" + sprite.sprite.name + "]");
            }
            DragonBones.UnityArmatureComponent armature = g.GetComponent<DragonBones.UnityArmatureComponent>();
            if (armature != null && armature.armature.animation.lastAnimationName != null)
            {
                line.Append(" <" + armature.armature.animation.lastAnimationName + ">");
            }
            Button button = g.GetComponent<Button>();
            if (button != null)
            {
                line.Append(button.enabled && button.interactable ? " (button)" : " (button, off)");
            }
            Toggle toggle = g.GetComponent<Toggle>();
            if (toggle != null)
            {
                line.Append(" (toggle " + (toggle.isOn ? "on" : "off") + (toggle.enabled && toggle.interactable ? ")" : ", locked)"));
            }
            if (line.Length > 0 || g.CompareTag("Player") || g.CompareTag("NPC"))
            {
                Vector3 p = g.transform.position;
                text.AppendLine(g.name + line + string.Format(CultureInfo.InvariantCulture, " at {0:0.#},{1:0.#}", p.x, p.y));
            }
        }
        if (SoundManager.Instance != null)
        {
            AudioSource music = SoundManager.Instance.GetComponent<AudioSource>();
            text.Append("music: " + (music.clip != null ? music.clip.name : "none") + (music.isPlaying ? "" : " (stopped)")
                + (music.mute ? " (muted)" : "") + string.Format(CultureInfo.InvariantCulture, ", pitch {0}", music.pitch));
        }
        if (SFXManager.Instance != null)
        {
            AudioSource effects = SFXManager.Instance.GetComponent<AudioSource>();
            text.Append("\neffects: " + (effects.lastOneShot != null ? effects.lastOneShot.name : "none") + (effects.mute ? " (muted)" : ""));
        }
        return text.ToString().TrimEnd();
    }
}
