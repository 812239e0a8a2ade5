/*
 * Shows a player's display name anchored to a target; hidden until initialise, then detached from
 * its parent and self-destroying once the target is gone.
 */
using UnityEngine;

public class NetplayLabel : MonoBehaviour
{
    bool _initialised = false;

    GameObject _targetObject;
    
    int _playerID;

    UILabel _label;


    void Awake()
    {
        if (_initialised == false)
        {
            gameObject.SetActive(false);
        }
    }

    public void initialise(GameObject inTarget, int inPlayerID)
    {
        _initialised = true;

        _label = GetComponent<UILabel>();
        _playerID = inPlayerID;
        _label.text = NetplayManager.getExternalName(inPlayerID);
        
        _label.transform.rotation = Quaternion.identity;

        _label.SetAnchor(inTarget.gameObject);

        _targetObject = inTarget;

        // Detached so the label's lifetime follows the target check in Update rather than its old
        // parent.
        transform.parent = null;

        gameObject.SetActive(true);
    }

    // Update is called once per frame
    void Update()
    {
        if (_initialised == true && (_targetObject != null))
        {
            if (_label.overflowMethod != UILabel.Overflow.ResizeFreely)
            {
                _label.overflowMethod = UILabel.Overflow.ResizeFreely;
            }
        }
        else
        {
            Debug.Log("Cleaning up label for player id " + _playerID);

            // Unity's null check reports a destroyed target as null, so the label removes itself
            // on its next Update.
            DestroyImmediate(gameObject);
        }
    }
}
