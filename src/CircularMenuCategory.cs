using UnityEngine;
using System.Collections.Generic; //This library is necessary if we want to use lists

//We create this CircularMenuCategory class in order to have customized properties ONLY for the categories
//It needs the [System.Serializable] tag in order to be serialized by unity

[System.Serializable]
public class CircularMenuCategory
{
	/// <summary>
	/// Serialized so adding and removing buttons can still update the menu after loading.
	/// </summary>
	[SerializeField]
	private CircularMenu parentMenu = null;

	public string name; //The name of the category - we show it in the editor mode
	public bool showCategoryName = false; //The boolean that determines if we show the name of the category when we select a button from a specific category in game mode
	public GUIStyle textStyle = null; //The GUIStyle of the category name text
	public Vector2 textLabelSize; //The Vector2 variable that defines the size of the category name in the screen
	public List<CircularMenuButton> buttonList; //Here we create a list variable where we will include all the buttons from this category
	public bool showInEditor; //This boolean defines if the category will be shown in the editor window mode

	//This constructor sets the basic parameters for this category
	public CircularMenuCategory(CircularMenu _parentMenu)
	{
		name = "Category";

		textStyle = new GUIStyle();
		textStyle.alignment = TextAnchor.UpperCenter;
		textStyle.fontStyle = FontStyle.Bold;
		textLabelSize = new Vector2(0.1f, 0.1f);

		// AddButton fills this list with buttons whose parent is this category.
		buttonList = new List<CircularMenuButton >();
		parentMenu = _parentMenu;
	}

	//This function creates a new button and adds it to this category
	public CircularMenuButton AddButton()
	{
		//create the new button
		CircularMenuButton newButton = new CircularMenuButton(this);
		
		//add it to this category
		buttonList.Add(newButton);
		
		//update all the buttons position
		parentMenu.UpdateButtonsNumber();

		//return it
		return newButton;
	}
	
	//This function removes a specific button
	public void RemoveButton(CircularMenuButton _button)
	{
		//remove it
		buttonList.Remove(_button);
		
		// Removing a button not in the list changes nothing, but the menu is still updated. Unlike
		// AddButton, this works without a parent menu.
		if(parentMenu != null)
		parentMenu.UpdateButtonsNumber();
		// Clears only the local parameter; the caller's reference keeps the button.
		_button = null;
	}
}
