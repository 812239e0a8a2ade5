using UnityEngine;

/// <summary>
/// Shows one string on a TextMesh, an NGUI label, or both, with an optional shadow copy on a child
/// TextMesh.
/// </summary>
public class MooSubText : MonoBehaviour {
	public UILabel ngMesh;
	public TextMesh mainMesh;
	public TextMesh subMesh;
	
	public GameObject backPanel;
	
	public bool overrideWrap;
	
	public int overrideWrapSize = 28;
	
	string _text;
	
	public string text{
		get{
			if(mainMesh == null && ngMesh == null){
				findSubParts();
			}
			
			// if we have a finished set text, use that
			if(_text != null && _text != string.Empty){
				return _text;
			}
			
			// other wise, get it from one of the 2 objects we have
			if(mainMesh != null){
				return mainMesh.text;
			}else if(ngMesh != null){
				return ngMesh.text;
			}else{
				return "not initialised";	
			}
		}
		set{
			if(mainMesh == null){
				findSubParts();
			}
			
			_text = value;
			
			// regex out the coloured text for the subMesh
			if(mainMesh){ mainMesh.text = _text; }
			// The child copy drops every <...> colour tag, so "<b>Hi</b>" becomes "Hi" and the
			// shadow renders without colour markup.
			if(subMesh){ subMesh.text = System.Text.RegularExpressions.Regex.Replace(_text,  "<.*?>", string.Empty); }
			if(ngMesh){ ngMesh.text = _text; }
			
			if(backPanel && subMesh){
				backPanel.renderer.bounds.Encapsulate(subMesh.renderer.bounds);
			}
		}
	}
	
	public string wrapText{
		get{
			return text;
		}
		set{
			text = wrapWords(value, overrideWrapSize);
		}
	}
	/// <summary>
	/// Greedy word wrap: a word goes onto a new line once the current line plus a space and the
	/// word would pass lineLength.
	/// </summary>
	string wrapWords(string input, int lineLength) {
    
		// Split string by " " 
	    string[] words = input.Split(" "[0]);
	
	    // Prepare result 
	    string result = "";
	    
	    // Temp line string
	    string line = "";
	    
	    // for each all words     
	    foreach(string s in words) {
	        // Append current word into line
	        string temp = line + " " + s;
	       
	        // If line length is bigger than lineLength
	        if (temp.Length > lineLength) {
	            
	            // Append current line into result
	            result += line + "\n";
	            // Remain word append into new line
	            line = s;
	        }
	        // Append current word into line
	        else {
	            line = temp;
	        }
	    }
	    
	    // Append last line into result   
		result += line;
	    // Remove first " " char
	    return result.Substring(1, result.Length-1);
	}
	
	
	
	
	
	/// <summary>
	/// A child TextMesh is only used as the sub mesh; if several children have one, the last one
	/// found wins.
	/// </summary>
	void findSubParts(){
		if(mainMesh == null) mainMesh = GetComponent<TextMesh>();
		if(subMesh == null){
			foreach(Transform c in transform){
				TextMesh mesh = c.GetComponent<TextMesh>();
				if(mesh != null){
					subMesh = mesh;
				}
			}
		}
		if(ngMesh == null) ngMesh = GetComponent<UILabel>();
		if(backPanel == null){
			foreach(Transform c in transform){
				// The match ignores case, so a child named "BackPanel" is also picked up.
				if(c.name.ToLower() == "backpanel"){
					backPanel = c.gameObject;
				}
			}
		}
	}
	
	
	void Start () {
		findSubParts();
	}
}
