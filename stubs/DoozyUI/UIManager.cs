// Stand-in for DoozyUI (UIManager, UIElement, UIButton, Soundy): showing or hiding a UI element prints one
// line, "[ui] show <name> <category>" / "[ui] hide <name> <category>", the screen of this headless host.
// The sound and music switches start from the PlayerPrefs "soundState"/"musicState" (1 = on, the default).
using System;
using UnityEngine;

namespace DoozyUI
{
    public class UIManager : MonoBehaviour
    {
        static UIManager instance;
        static Soundy soundy = new Soundy();

        static UIManager() { Engine.Resetting += () => { instance = null; soundy = new Soundy(); }; }

        public bool isSoundOn = true;
        public bool isMusicOn = true;
        [NonSerialized] bool loaded;

        public static UIManager Instance
        {
            get
            {
                if (instance == null) instance = FindObjectOfType<UIManager>();
                if (instance == null)
                {
                    var go = new GameObject("UIManager");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<UIManager>();
                }
                instance.LoadStates();
                return instance;
            }
        }

        public static Soundy Soundy => soundy;

        void Awake()
        {
            if (instance == null) instance = this;
            LoadStates();
        }

        void LoadStates()
        {
            if (loaded) return;
            loaded = true;
            isSoundOn = PlayerPrefs.GetInt("soundState", 1) == 1;
            isMusicOn = PlayerPrefs.GetInt("musicState", 1) == 1;
        }

        public static void ShowUiElement(string elementName, string elementCategory = "Uncategorized", bool instantAction = false)
            => Console.Out.WriteLine("[ui] show " + elementName + " " + elementCategory);

        public static void HideUiElement(string elementName, string elementCategory = "Uncategorized", bool instantAction = false)
            => Console.Out.WriteLine("[ui] hide " + elementName + " " + elementCategory);
    }

    public class Soundy
    {
        public float masterVolume = 1f;
    }

    public class UIElement : MonoBehaviour
    {
        public string elementName = "";
        public string elementCategory = "Uncategorized";
    }

    public class UIButton : MonoBehaviour
    {
    }
}
