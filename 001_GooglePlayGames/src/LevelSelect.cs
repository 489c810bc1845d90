/*
 * Drives the level picker. Update eases levelCam toward the position of the chosen level, and
 * SelectLevel steps through levels with wrap-around and animates the icon between them. Each
 * level's state is read from ZPlayerPrefs under a key such as "Level 2": a stored value of 1, 2 or
 * 3 lights that many stars, and a missing key shows the locked icon. SetBlockedStatus freezes the
 * camera movement, and GetLevelIndex gives the key for the current level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class LevelSelect : MonoBehaviour {
    public Transform levelCam;
    public Vector3[] levelPositions;
    public Text levelSelectText;
    public GameObject lockedIcon;
    public GameObject starsBGIcon;
    public GameObject star1;
    public GameObject star2;
    public GameObject star3;

    private RectTransform starsTransform;
    private RectTransform lockedTransform;

    private int levelIndex;

    private bool blocked;

    void Start () {
        starsTransform = starsBGIcon.GetComponent<RectTransform>();
        lockedTransform = lockedIcon.GetComponent<RectTransform>();

        levelIndex = 0;
        lockedIcon.SetActive(false);
        starsBGIcon.SetActive(true);

        star1.SetActive(false);
        star2.SetActive(false);
        star3.SetActive(false);

        // Level 1 is shown as unlocked: its stored value picks how many stars light, and any other
        // value leaves all three off.
        int level1 = ZPlayerPrefs.GetInt("Level 1");
        if(level1 == 1) {
            star1.SetActive(true);
        } else if(level1 == 2) {
            star1.SetActive(true);
            star2.SetActive(true);
        } else if(level1 == 3) {
            star1.SetActive(true);
            star2.SetActive(true);
            star3.SetActive(true);
        }
	}
	
	void Update () {
        if(!blocked) {
            // Eases by deltaTime*10 of the remaining distance each frame, while the height is held
            // at 100.
            levelCam.position = Vector3.Lerp(levelCam.position, levelPositions[levelIndex], Time.deltaTime * 10);
            levelCam.position = new Vector3(levelCam.position.x, 100, levelCam.position.z);
        }
    }

    public void SelectLevel(int i) {
        // Stepping past either end wraps: up from the last level lands on 0 and down from 0 lands
        // on the last. Any overshoot goes to 0 rather than counting on, e.g. with 5 levels, index
        // 3 and i = 3 give 0.
        int targetIndex = levelIndex + i;
        if(targetIndex > levelPositions.Length - 1) {
            levelIndex = 0;
        } else if(targetIndex < 0) {
            levelIndex = levelPositions.Length - 1;
        } else {
            levelIndex = targetIndex;
        }
        // The label is 1-based.
        levelSelectText.text = "LEVEL " + (levelIndex+1);
        StartCoroutine(IconAnim());
    }

    IEnumerator IconAnim() {
        // t*4 runs from 0 to 1 over 0.25 s, shrinking the locked icon from 0.6 and the stars from
        // 0.4 toward 0.
        for(float t = 0; t < .25f; t += Time.deltaTime) {
            lockedTransform.localScale = new Vector3(.6f - t*4*.6f, .6f - t*4*.6f, .6f - t*4*.6f);
            starsTransform.localScale = new Vector3(.4f - t*4*.4f, .4f - t*4*.4f, .4f - t*4*.4f);
            yield return true;
        }

        // The content is swapped while the icons are shrunk, before they grow back.
        if(ZPlayerPrefs.HasKey("Level " + (levelIndex+1))) {
            int level = ZPlayerPrefs.GetInt("Level " + (levelIndex+1));

            lockedIcon.SetActive(false);
            starsBGIcon.SetActive(true);

            star1.SetActive(false);
            star2.SetActive(false);
            star3.SetActive(false);

            if (level == 1)
            {
                star1.SetActive(true);
            }
            else if (level == 2)
            {
                star1.SetActive(true);
                star2.SetActive(true);
            }
            else if (level == 3)
            {
                star1.SetActive(true);
                star2.SetActive(true);
                star3.SetActive(true);
            }
        } else {
            starsBGIcon.SetActive(false);
            lockedIcon.SetActive(true);
        }

        lockedTransform.localScale = new Vector3(0, 0, 0);
        starsTransform.localScale = new Vector3(0, 0, 0);
        for(float t = 0; t < .25f; t += Time.deltaTime) {
            lockedTransform.localScale = new Vector3(t*4*.6f, t*4*.6f, t*4*.6f);
            starsTransform.localScale = new Vector3(t*4*.4f, t*4*.4f, t*4*.4f);
            yield return true;
        }
        // Full sizes are set exactly, because the loop can stop just short of t = 0.25.
        lockedTransform.localScale = new Vector3(.6f, .6f, .6f);
        starsTransform.localScale = new Vector3(.4f, .4f, .4f);
        yield return true;
    }

    public string GetLevelIndex() {
        return "Level " + (levelIndex+1);
    }

    public void SetBlockedStatus(bool state) {
        blocked = state;
    }

    /// <summary>
    /// Applies the same star and lock logic as IconAnim without the animation, refreshing the
    /// current level in place.
    /// </summary>
    public void UpdateStars() {
        if(ZPlayerPrefs.HasKey("Level " + (levelIndex+1))) {
            int level = ZPlayerPrefs.GetInt("Level " + (levelIndex+1));

            lockedIcon.SetActive(false);
            starsBGIcon.SetActive(true);

            star1.SetActive(false);
            star2.SetActive(false);
            star3.SetActive(false);

            if(level == 1) {
                star1.SetActive(true);
            } else if(level == 2) {
                star1.SetActive(true);
                star2.SetActive(true);
            } else if(level == 3) {
                star1.SetActive(true);
                star2.SetActive(true);
                star3.SetActive(true);
            }
        } else {
            starsBGIcon.SetActive(false);
            lockedIcon.SetActive(true);
        }
    }
}
