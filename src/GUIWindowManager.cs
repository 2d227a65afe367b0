using System.Collections.Generic;
using UnityEngine;

// Opens and closes the player UI's windows by name.
public class GUIWindowManager : MonoBehaviour
{
	public bool IsWindowOpen(string _name)
	{
		return this.openWindows.Contains(_name);
	}

	private HashSet<string> openWindows = new HashSet<string>();
}
