using UnityEngine;

// Sits on a player's body to tint it with the light where the player stands; nothing is lit here.
public class UpdateLightOnPlayers : MonoBehaviour
{
	public bool IsSkinnedMesh;

	public void ForceUpdate()
	{
	}
}
