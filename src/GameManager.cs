using UnityEngine;

public class GameManager : MonoBehaviour
{
	public static bool IsDedicatedServer;
}
