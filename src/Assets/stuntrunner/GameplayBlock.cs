using UnityEngine;

public class GameplayBlock : MonoBehaviour
{
	[Range(0,5)]
	public int m_Difficulty;

	internal GameObject[] m_coin_objects; // for fast access through planes
	internal GP_coin[] m_coins; // for fast access through planes
	
	/// <summary>
	/// Coins are cached once in Awake, so coins added later are missed. Both arrays share the same
	/// order.
	/// </summary>
	void Awake()
	{
		m_coins = GetComponentsInChildren<GP_coin>();
		m_coin_objects = System.Array.ConvertAll(m_coins, input => input.gameObject);
	}
}
