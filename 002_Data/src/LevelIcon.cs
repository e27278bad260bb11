/*
 * Shows a level as a row of icons, with one active icon per level.
 */
using UnityEngine;

public class LevelIcon : MonoBehaviour {
    int level;
    [SerializeField] GameObject[] icons;

    void Awake() {
        // Starts at the full icon count without changing which icons are active.
        this.level = icons.Length;
    }

    public int Level {
        get {
            return this.level; 
        }
        // The setter stores the level and updates icon visibility.
        set {
            this.level = value;
            for (int i = 0; i < icons.Length; i++) {
                // Icon i shows when i + 1 <= value, so 2 shows the first two icons, and 0 or less
                // hides all of them.
                this.icons[i].SetActive(i + 1 <= value);
            }
        }
    }
}
