/*
 * Runs the level select menu: keyboard shortcuts load levels, button strings open other menus or
 * run unlock checks and debug switches, and two arrows swap between two worlds with a sliding
 * animation. A world swap flips LevelManager.currentWorld, tweens midThing off one side, and when
 * that tween ends it calls show again with prewarm flags, so popUp slides midThing back in from
 * the other side. The static flags carry this choice across the reshow, because the static show
 * sets them before popUp reads them. disableButtonUpdate blocks further swaps until that reshow
 * clears it.
 */
using UnityEngine;

public class Moo_LevelSelectSimple : MooMenu
{
    /// <summary>
    /// Slid horizontally during world swaps; its local x is set to the tween value times 10, so the
    /// ±140 tween ends put it at x = ±1400.
    /// </summary>
    public GameObject midThing; 

    /// <summary>
    /// Set by show and reset to false by popUp, so one show produces at most one slide-in.
    /// </summary>
    public static bool doPrewarm = false;
    /// <summary>
    /// Picks the slide-in start: true starts at tween value 140 (x 1400), false at -140 (x -1400).
    /// </summary>
    public static bool doPrewarmRight = true;
    /// <summary>
    /// Raised when a world swap starts and cleared only by show, so arrow presses are ignored until
    /// the outgoing tween reaches its end and calls show.
    /// </summary>
    public static bool disableButtonUpdate = false;

    /// <summary>
    /// Slide-out tween; its own callback destroys its GameObject once the end value arrives.
    /// </summary>
    private Tweenie outTweenie;
    /// <summary>
    /// Slide-in tween; a world swap destroys it first, so two tweens never write midThing's
    /// position at once.
    /// </summary>
    private Tweenie inTweenie;

    /// <summary>
    /// Stores the prewarm choice in statics before asking MooManager to display the menu, because
    /// popUp reads them when it appears; the defaults mean no slide.
    /// </summary>
    public static new void show(bool preWarm = false, bool prewarmRight = false)
    {
        doPrewarm = preWarm;
        doPrewarmRight = prewarmRight;
        disableButtonUpdate = false;
        MooManager.show("moo_levelselectsimple");
    }

    public MooSubText moreLevelsText;

    /// <summary>
    /// Return and Space both start level index 0; in the editor the digit keys 1 to 9 load indexes
    /// 0 to 8 and key 0 loads index 9, so key n maps to index n - 1.
    /// </summary>
    public override void safeUpdate()
    {
        Persistent.checkEscapeKeyForExitScreen();
        
        if (Input.GetKeyDown(KeyCode.Return))
        {
            LevelManager.LoadLevel(0);
        }

        if (Input.GetKeyDown(KeyCode.Space))
        {
            LevelManager.LoadLevel(0);
        }

        if (Persistent.inEditor)
        {
            if (Input.GetKeyDown(KeyCode.Alpha1))
            {
                LevelManager.LoadLevel(0);
            }
            if (Input.GetKeyDown(KeyCode.Alpha2))
            {
                LevelManager.LoadLevel(1);
            }
            if (Input.GetKeyDown(KeyCode.Alpha3))
            {
                LevelManager.LoadLevel(2);
            }
            if (Input.GetKeyDown(KeyCode.Alpha4))
            {
                LevelManager.LoadLevel(3);
            }
            if (Input.GetKeyDown(KeyCode.Alpha5))
            {
                LevelManager.LoadLevel(4);
            }
            if (Input.GetKeyDown(KeyCode.Alpha6))
            {
                LevelManager.LoadLevel(5);
            }
            if (Input.GetKeyDown(KeyCode.Alpha7))
            {
                LevelManager.LoadLevel(6);
            }
            if (Input.GetKeyDown(KeyCode.Alpha8))
            {
                LevelManager.LoadLevel(7);
            }
            if (Input.GetKeyDown(KeyCode.Alpha9))
            {
                LevelManager.LoadLevel(8);
            }
            if (Input.GetKeyDown(KeyCode.Alpha0))
            {
                LevelManager.LoadLevel(9);
            }
        }
    }

    public override void safeStart()
    {
        base.safeStart();
    }

    public override void popUp()
    {
        Debug.Log("===== remove reference====");
        Debug.Break();
        // With prewarm, midThing is tweened from the chosen side (±140) to 0; the flag is cleared
        // first so a later plain popUp does not slide again.
        if (doPrewarm)
        {
            doPrewarm = false;
            if (doPrewarmRight)
            {
                inTweenie = Tweenie.makeTweenie().tween(140, 0, delegate (float outParam) { midThing.transform.localPosition = new Vector3(outParam * 10, midThing.transform.localPosition.y, midThing.transform.localPosition.z); }, true, 4, "", true);
                inTweenie.bounceBack = delegate () { };
            }
            else
            {
                inTweenie = Tweenie.makeTweenie().tween(-140, 0, delegate (float outParam) { midThing.transform.localPosition = new Vector3(outParam * 10, midThing.transform.localPosition.y, midThing.transform.localPosition.z); }, true, 4, "", true);
                inTweenie.bounceBack = delegate () { };
            }
        }
        else
        {
            // Without prewarm, midThing snaps to x 0 and keeps its y and z.
            midThing.transform.localPosition = new Vector3(0, midThing.transform.localPosition.y, midThing.transform.localPosition.z);
        }

        LevelManager.ClearLevel(false);
        base.popUp();
    }



    /// <summary>
    /// Base handling runs first, then each string is tested in its own if; "sandbox" and "freeplay"
    /// both run attemptSandbox with its default, so a locked message returns here.
    /// </summary>
    public override void buttonPressed(string inString)
    {
        base.buttonPressed(inString);
        if (inString == "back")
        {
            Moo_Intro.show();
        }

        if (inString == "buy")
        {
            SoundHandler.playClip(SoundHandler.self.clip_Ding, true);
            Moo_Purchase.show(true, "flyplane_unlock_all_vehicles");
        }

        if (inString == "debug")
        {
            // Turns on debug_enable_levels, which both unlock checks below accept, and reshows the
            // menu with no slide.
            Persistent.debug_enable_levels = true;
            show(false);
        }
        if (inString == "reset")
        {
            // Deletes all saved PlayerPrefs, including the levelMax value read by the unlock
            // checks, then saves and quits.
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();
            Application.Quit();
        }

        if (inString == "noarrows")
        {
            Persistent.debug_disable_arrows = !Persistent.debug_disable_arrows;
            Debug.Log("Hidden Arrows = " + Persistent.debug_disable_arrows);
        }

        if (inString == "jeep")
        {
            attemptJeep(true);
        }

        if (inString == "sandbox")
        {
            attemptSandbox();
        }

        if (inString == "freeplay")
        {
            attemptSandbox();
        }
        
        if (inString == "goright")
        {
            if (disableButtonUpdate)
            {
                return;
            }
            // Toggle: world 1 becomes 0, and any other value, 0 included, becomes 1.
            if (LevelManager.currentWorld == 1)
            {
                LevelManager.currentWorld = 0;
            }
            else
            {
                LevelManager.currentWorld = 1;
            }

            if (inTweenie != null)
            {
                // Stops a slide-in still under way so it no longer moves midThing.
                DestroyImmediate(inTweenie.gameObject);
            }

            disableButtonUpdate = true;
            // Tweens 0 to -140 (x 0 to -1400). When the callback gets the end value -140 it calls
            // show(true, true), so popUp slides midThing in from +140, the far side, and this
            // tween destroys its own GameObject.
            outTweenie = Tweenie.makeTweenie().tween(0, -140, delegate (float outParam) { midThing.transform.localPosition = new Vector3(outParam * 10, midThing.transform.localPosition.y, midThing.transform.localPosition.z); if (outParam == -140) { show(true, true); if (outTweenie != null) { DestroyImmediate(outTweenie.gameObject); } } }, true, 4, "", true).setInstant(true);
        }

        if (inString == "goleft")
        {
            if (disableButtonUpdate)
            {
                return;
            }
            if (LevelManager.currentWorld == 1)
            {
                LevelManager.currentWorld = 0;
            }
            else
            {
                LevelManager.currentWorld = 1;
            }

            if (inTweenie != null)
            {
                DestroyImmediate(inTweenie.gameObject);
            }

            disableButtonUpdate = true;
            // Mirror of goright: out to +140, then show(true, false) brings midThing back from
            // -140. Both arrows toggle the world the same way, so either one reaches the other
            // world.
            outTweenie = Tweenie.makeTweenie().tween(0, 140, delegate (float outParam) { midThing.transform.localPosition = new Vector3(outParam * 10, midThing.transform.localPosition.y, midThing.transform.localPosition.z); if (outParam == 140) { show(true, false); if (outTweenie != null) { DestroyImmediate(outTweenie.gameObject); } } }, true, 4, "", true).setInstant(true);
        }
    }

    /// <summary>
    /// Unlocked when saved levelMax is above 10 (11 or more; 10 stays locked), debug levels are on,
    /// or in the editor Left Ctrl or Left Shift is held. Unlocked logs an analytics event naming
    /// the source menu and opens brief 0; locked logs and shows an OK box whose callback returns to
    /// this menu or to Moo_Intro, depending on returnToLevelSelect.
    /// </summary>
    public static void attemptJeep(bool returnToLevelSelect = true)
    {
        if (PlayerPrefs.GetInt("levelMax", 0) > 10 || Persistent.debug_enable_levels || (Persistent.inEditor && Input.GetKey(KeyCode.LeftControl)) || (Persistent.inEditor && Input.GetKey(KeyCode.LeftShift)))
        {
            if (returnToLevelSelect)
            {
                GoogleAnalytics.LogEvent("Unlocks: User loaded Jeep level from Level Select. (Available)");
            }
            else
            {
                GoogleAnalytics.LogEvent("Unlocks: User loaded Jeep level from Main Menu. (Available)");
            } 

            LevelManager.ShowBrief(0);
        }
        else
        {
            if (returnToLevelSelect)
            {
                GoogleAnalytics.LogEvent("Unlocks: User loaded Jeep level from Level Select. (Locked)");
                MooManager.self.messageBoxOK("Hang on!...", "Beat level 10 to unlock the jeep!", delegate () { show(); });
            }
            else
            {
                GoogleAnalytics.LogEvent("Unlocks: User loaded Jeep level from Main Menu. (Locked)");
                MooManager.self.messageBoxOK("Hang on!...", "Beat level 10 to unlock the jeep!", delegate () { Moo_Intro.show(); });
            }
        }
    }

    /// <summary>
    /// Same checks as attemptJeep with a lower threshold: levelMax must exceed 5 (6 or more).
    /// Unlocked sets levelCache to 0 and opens vehicle select instead of a brief.
    /// </summary>
    public static void attemptSandbox(bool returnToLevelSelect = true)
    {
        if (PlayerPrefs.GetInt("levelMax", 0) > 5 || Persistent.debug_enable_levels || (Persistent.inEditor && Input.GetKey(KeyCode.LeftControl)) || (Persistent.inEditor && Input.GetKey(KeyCode.LeftShift)))
        {
            if (returnToLevelSelect)
            {
                GoogleAnalytics.LogEvent("Unlocks: User loaded Freeplay level from Level Select. (Available)");
            }
            else
            {
                GoogleAnalytics.LogEvent("Unlocks: User loaded Freeplay level from Main Menu. (Available)");
            }

            LevelManager.levelCache = 0;

            Moo_VSelect.show();
        }
        else
        {
            if (returnToLevelSelect)
            {
                GoogleAnalytics.LogEvent("Unlocks: User loaded Freeplay level from Level Select. (Locked)");
                MooManager.self.messageBoxOK("Hang on!...", "Beat level 5 to unlock free play!", delegate () { show(); });
            }
            else
            {
                GoogleAnalytics.LogEvent("Unlocks: User loaded Freeplay level from Main Menu. (Locked)");
                MooManager.self.messageBoxOK("Hang on!...", "Beat level 5 to unlock free play!", delegate () { Moo_Intro.show(); });
            }
        }
    }
}
