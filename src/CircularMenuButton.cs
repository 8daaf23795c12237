using UnityEngine;

//We create this CircularMenuButton class in order to have customized properties ONLY for the buttons (similar to the CircularMenu class)
//It needs the [System.Serializable] tag in order to be serialized by unity
[System.Serializable]
public class CircularMenuButton
{
	/// <summary>
	/// Back-reference to the owning category, set only by the constructor; not serialized, since
	/// the category holds this button by value.
	/// </summary>
	[System.NonSerialized]
	private CircularMenuCategory parentCategory = null;

	public string name;//The name of the button
	public string btLabel;
	public GUIStyle buttonStyle = null;//The GUIStyle of the button - unity's way of creating a button in the OnGUI function
	public Texture2D lastTexture = null;

	public GameObject elementToCall;//The GameObject that will be called when we click the button (which means that it will call the function below from the script attached to the gameObject)
	public string functionToCall;//The name of the function called when we click the button
	public UsableParameterType paramType;//The type of the output parameter that we can call when we press the button
	public int paramInt = 0;//The int variable in case the paramType is set to int
	public float paramFloat = 0;//Same as paramInt, but for the float type
	public bool paramBool = false;//Same as paramInt, but for the boolean type
	public string paramString;//Same as paramInt, but for the string type
	public bool canPress = true;
	public bool showInEditor;//This boolean defines if the button will be shown in the editor window mode (we can hide/show buttons in the editor mode)

	public float towerRange =1f;
	public Color hilight = Color.white;

	//The different types that the paramType variable can use
	public enum UsableParameterType
	{
		Int,
		Float,
		String,
		Bool,
	};

	//These variables set the final position of the button
	public Rect viewRectangle;
	public Rect labelRectangle;
	public bool isSelected = false;
	public bool needConfirm = false;

	//The constructor of the button
	public CircularMenuButton(CircularMenuCategory _parentCategory)
	{
		parentCategory = _parentCategory;
		Clear();
	}

	//In this function, we use the constructor to create the basic variables
	public void Clear()
	{
		// Leaves params, range, colour and flags untouched, so their current values survive a
		// reset.
		name = "Button";
		buttonStyle = new GUIStyle();
		elementToCall = null;
		functionToCall = string.Empty;
		paramString = string.Empty;
	}
	
	//The Use function is used when we click the button - it will call the function attached to the gameObject.
	public void Use(bool debug = true)
	{
					
		//check whether it has a GameObject to call
		if(elementToCall != null)
		{
			//check whether it has a function to call
			if(functionToCall != string.Empty)
			{
				// Exactly one field, picked by paramType, is boxed and sent; e.g. Float with
				// paramFloat 2.5 sends 2.5f. SendMessage calls the method on every script of the
				// target and, by default, logs an error if none has it.
				object paramObject;

				//get the right parameter to call using the ParamType variable
				switch(paramType)
				{
					case UsableParameterType.Bool:
						paramObject = this.paramBool;
						break;
					case UsableParameterType.Float:
						paramObject = this.paramFloat;
						break;
					case UsableParameterType.Int:
						paramObject = this.paramInt;
						break;
					case UsableParameterType.String:
						paramObject = this.paramString;
						break;
					// Reached only by values outside the enum, such as a cast int, and falls back
					// to paramString.
					default:
						paramObject = this.paramString;
						break;
				}
			
				//call the function and send it a parameter
				if (elementToCall != null)
				elementToCall.SendMessage(functionToCall, paramObject);
			}
			else if(debug)
				Debug.LogError("Button '" + name + "' doesn't have a function to call");
		}
		else if(debug)
				Debug.LogError("Button '" + name + "' doesn't have a GameObject to call");
	}

}
