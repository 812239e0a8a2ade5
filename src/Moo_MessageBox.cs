/*
 * Shows a modal message box: prepareOKBox or prepareYesNoBox sets the title and body, stores the
 * callbacks and shows only the matching buttons. buttonPressed closes the box, then calls the
 * callback for the pressed string. Each prepare method sets the slots it does not use to null.
 */
using UnityEngine;

public class Moo_MessageBox : MooMenu
{
    public delegate void okFunction();
    public delegate void yesFunction();
    public delegate void noFunction();

    public okFunction current_ok_function;
    public noFunction current_no_function;
    public yesFunction current_yes_function;

    public MooButton btn_yes;
    public MooButton btn_no;
    public MooButton btn_ok;

    public MooSubText titleMesh;
    public MooSubText bodyMesh;

    public override void safeUpdate()
    {
    }

    public override void buttonPressed(string inString)
    {
        base.buttonPressed(inString);
        // The box is popped down before the callback runs, so a callback that shows another menu
        // does so after this one is closing.
        popDown(false);


        if (inString == "yes")
        {
            current_yes_function();
        }

        if (inString == "no")
        {
            current_no_function();
        }

        if (inString == "ok")
        {
            current_ok_function();
        }
    }

    /// <summary>
    /// Hides yes and no and clears their callbacks, leaving ok as the only button with a callback.
    /// </summary>
    public void prepareOKBox(string inTitle, string inMessage, okFunction inOKFunction)
    {
        current_no_function = null;
        current_yes_function = null;
        current_ok_function = inOKFunction;
        titleMesh.text = inTitle;
        bodyMesh.text = inMessage;

        btn_no.gameObject.SetActive(false);
        btn_yes.gameObject.SetActive(false);
        btn_ok.gameObject.SetActive(true);
    }

    public void prepareYesNoBox(string inTitle, string inMessage, noFunction inNoFunction, yesFunction inYesFunction)
    {
        current_no_function = inNoFunction;
        current_yes_function = inYesFunction;
        current_ok_function = null;
        titleMesh.text = inTitle;
        bodyMesh.text = inMessage;

        btn_no.gameObject.SetActive(true);
        btn_yes.gameObject.SetActive(true);
        btn_ok.gameObject.SetActive(false);
    }
}
