/*
 * Runs the loading screen: popUp shows a random hint and hides windHint, and didPopUp loads a
 * countdown of 50. FixedUpdate counts it down only while the menu is in state_up and calls
 * LevelManager.continueLoading when it reaches -1, on the 51st fixed step.
 */
using System;
using UnityEngine;

public class Moo_LoadingScreen : MooMenu
{
    public MooSubText loadingHint;
    public MooSubText windHint;

    public static new void show()
    {
        MooManager.show("moo_loading");
    }

    /// <summary>
    /// Starts at -1 and keeps falling after it fires, so continueLoading runs once per didPopUp.
    /// </summary>
    int downCounter = -1;

    public override void didPopUp() 
    {
        downCounter = 50;
    }

    public override void popUp()
    {
        base.popUp();
        int numHints = 15;
        // Random.value times 15, floored, gives 0 to 14 (15 only if value is exactly 1). Cases 1
        // to 3 have their own text; every other value, 0 included, takes the default.
        int randomHint = Mathf.FloorToInt(UnityEngine.Random.value * numHints);
        string hintToShow = string.Empty;
        switch (randomHint)
        {
            default:
                hintToShow = "Swipe the camera to look around a bit!";
            break;
            case 1:
            hintToShow = "Remember you can use touch or tilt controls!";
            break;
            case 2:
            hintToShow = "Reload to clear damage!";
            break;
            case 3:
            hintToShow = "Don't forget your seatbelt!";
            break;
        }
        loadingHint.text = hintToShow;
        windHint.gameObject.SetActive(false);
    }


    private void FixedUpdate()
    {
        if (state == stateType.state_up)
        {
            downCounter--;
            if (downCounter == -1)
            {
                LevelManager.continueLoading();
            }
            
        }
    }

    public override void safeUpdate()
    {
    }
}
