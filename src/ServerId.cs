using UnityEngine;

/// <summary>
/// The backend URL a dev-login preset button points the game at (WindowLogin).
/// </summary>
public class ServerId : MonoBehaviour
{
	public string id;
}
